namespace SpaceRider_Client.Classes
{
    /// <summary>One player's row in the database's scores.</summary>
    public class PlayerGameInfo
    {
        public string Name { get; set; }
        public int PlayerScore { get; set; }
    }
}
