using System.Collections.Generic;

namespace SpaceRider_Client.Classes
{
    /// <summary>The database's scores, by user id.</summary>
    public class Data
    {
        public Dictionary<string, PlayerGameInfo> Scores { get; set; }
    }
}
