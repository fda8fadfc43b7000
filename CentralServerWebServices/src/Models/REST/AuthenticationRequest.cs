namespace CentralServerWebServices.Models.REST
{
    /// <summary>
    /// A sign-in to the REST API: the Dalrafen client id with either a user's name and password
    /// or the client secret of an application.
    /// </summary>
    public class AuthenticationRequest
    {
        public string ClientId { get; set; }
        public string ClientSecret { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
    }
}
