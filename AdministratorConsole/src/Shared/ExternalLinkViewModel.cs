/*
 * Wraps one external access key and asks ExternalAccessKeyService to build its link text on each
 * call.
 */
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Core.Services;
 
namespace AdministratorConsole.Models.Shared
{
    public class ExternalLinkViewModel
    {
        public ExternalAccessKey ExternalAccessKey { get; set; }

        public string GetExternalLink()
        {
            return ExternalAccessKeyService.GetExternalLink(ExternalAccessKey);
        }
    }
}
