/*
 * Holds the setting name used to look up the certificate temp path.
 */
namespace AdministratorConsole.ProjectType.SpacePlanning.Web.Helpers.SystemSettings
{
    public static class Constants
    {
        public const string CERTIFICATE_TEMP_PATH = "Certificate Temp Path";
    }
}
