namespace AdministratorConsole.Core.Models.DB
{
    public partial class OauthToken
    {
        /// <summary>
        /// The token's service and who authenticated it, for log lines.
        /// </summary>
        public string DisplayName()
        {
            return (OauthIdentifier != null ? OauthIdentifier.Name : OauthIdentifierId.ToString()) + " (" + AuthenticatedBy + ")";
        }
    }
}
