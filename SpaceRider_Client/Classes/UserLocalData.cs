namespace SpaceRider_Client.Classes
{
    /// <summary>What the game keeps on the device to sign in again.</summary>
    public class UserLocalData
    {
        public string RefreshToken { get; set; }
    }
}
