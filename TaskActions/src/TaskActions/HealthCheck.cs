/*
 * Holds the JSON body of the health endpoint read in BluebeamUploadAction.GetClientId, where only
 * ClientId is used; Newtonsoft fills properties by name.
 */
namespace TaskActions
{
    public class HealthCheck
    {
        public string Version { get; set; }
        public string ClientId { get; set; }
        public string ClientSecret { get; set; }
        public string CallbackUrl { get; set; }
        public string Scope { get; set; }
        public string ApiUrl { get; set; }
        public string OauthUrl { get; set; }
        public string OauthAuthorizationResource { get; set; }
        public string OauthTokenResource { get; set; }
        public string ApiUserResource { get; set; }
        public bool IsConfigured { get; set; }
    }
}
