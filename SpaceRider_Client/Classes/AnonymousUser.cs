/*
 * A plain holder for a user id and the id and refresh tokens issued with it.
 */
namespace SpaceRider_Client.Classes
{
    /// <summary>A sign-in's answer.</summary>
    public class AnonymousUser
    {
        public string IdToken { get; set; }
        public string UserId { get; set; }
        public string RefreshToken { get; set; }
    }
}
