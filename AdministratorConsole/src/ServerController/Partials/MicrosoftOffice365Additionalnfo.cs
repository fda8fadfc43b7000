/*
 * Holds an OAuth token id, a base URL, a resource, a query parameter, a variable name and extra
 * text for a Microsoft Office 365 setup.
 */
namespace AdministratorConsole.Models.ServerController.Partials
{
    public class MicrosoftOffice365Additionalnfo
    {
        /// <summary>
        /// UseTenant is derived rather than stored: it is true when AdditionalInformation has any
        /// text, and false when it is null or empty.
        /// </summary>
        public bool UseTenant
        {
            get
            {
                return string.IsNullOrEmpty(AdditionalInformation) ? false : true;
            }
        }
        public int OauthTokenId { get; set; }
        public string BaseUrl { get; set; }
        public string Resource { get; set; }
        public string QueryParameter { get; set; }
        public string VariableName { get; set; }
        public string AdditionalInformation { get; set; }
    }
}
