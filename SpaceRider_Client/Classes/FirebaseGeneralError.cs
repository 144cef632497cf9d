namespace SpaceRider_Client.Classes
{
    /// <summary>Firebase's error answer: {"error": {"message": ...}}.</summary>
    public class FirebaseGeneralError
    {
        public class ErrorInfo
        {
            public string Message { get; set; }
        }

        public ErrorInfo Error { get; set; }
    }
}
