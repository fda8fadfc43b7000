/*
 * Plain settable properties for mail server settings: server host (as StmpServer), port, SSL flag,
 * default-credentials flag, user, password, sender and one recipients string.
 */
namespace AdministratorConsole.Core.Helpers
{
    public class SmtpModel
    {
        public string StmpServer { get; set; }
        public int Port { get; set; }
        public bool Ssl { get; set; }
        public bool DefaultCredentials { get; set; }
        public string MailUser { get; set; }
        public string MailPassword { get; set; }
        public string FromAddress { get; set; }
        public string Recipients { get; set; }
    }
}
