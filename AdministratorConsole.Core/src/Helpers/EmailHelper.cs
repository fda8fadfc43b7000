/*
 * Sends e-mail through the SMTP settings kept in SystemSettings. SendEmail reads the HTML template
 * named after the EmailType, replaces each [key] with its token value, uses the <title> as the
 * subject, and passes the result to SendGroupEmail. SendGroupEmail splits the recipients, builds
 * one MailMessage and sends it. Both methods log any exception and return false, so callers never
 * see an SMTP exception.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Reflection;
using System.Text.RegularExpressions;
using log4net;

namespace AdministratorConsole.Core.Helpers
{
    /// <summary>
    /// Sends the central server's e-mail through the SMTP server of the system settings ("Smtp
    /// Server", "Smtp Port", "Smtp User", "Smtp Password", "Smtp From Email"). A template mail is
    /// "&lt;EmailType&gt;.html" of the template folder: its &lt;title&gt; is the subject and its
    /// [token] marks are filled from the tokens.
    /// </summary>
    public static class EmailHelper
    {
        private static readonly ILog _Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public static bool SendEmail(string connectionString, string templateFolder, EmailType type, string recipient, IDictionary<string, string> tokens)
        {
            try
            {
                var templateFile = Path.Combine(templateFolder ?? string.Empty, type + ".html");
                if (!File.Exists(templateFile))
                {
                    _Log.Warn("SendEmail(): no e-mail template for " + type + ": " + templateFile);
                    return false;
                }
                var body = File.ReadAllText(templateFile);
                foreach (var token in tokens ?? new Dictionary<string, string>())
                {
                    // Keys are escaped so they match literally and ignore case. A '$' in a value
                    // is doubled because Regex.Replace would otherwise read '$1' as a group
                    // reference. Example: the token Name=A$1 turns [name] into 'A$1'.
                    body = Regex.Replace(body, Regex.Escape("[" + token.Key + "]"), (token.Value ?? "").Replace("$", "$$"), RegexOptions.IgnoreCase);
                }
                // The lazy match may span lines. It runs after the tokens are filled in, so tokens
                // inside the title appear in the subject; with no title, the EmailType name
                // becomes the subject.
                var title = Regex.Match(body, "<title>(.*?)</title>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
                return SendGroupEmail(connectionString, recipient, title.Success ? title.Groups[1].Value.Trim() : type.ToString(), body, true, false);
            }
            catch (Exception ex)
            {
                _Log.Error("SendEmail(): unable to send the " + type + " e-mail to " + recipient, ex);
                return false;
            }
        }

        /// <summary>Sends one mail to the comma- or semicolon-separated recipients; false when it could not be sent.</summary>
        public static bool SendGroupEmail(string connectionString, string recipients, string subject, string content, bool isHtml, bool highPriority)
        {
            try
            {
                var to = (recipients ?? "").Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries).Select(r => r.Trim()).Where(r => r.Length > 0).ToList();
                var server = SystemSettingsHelper.GetSystemSetting(connectionString, "Smtp Server");
                if (to.Count == 0 || string.IsNullOrWhiteSpace(server))
                {
                    _Log.Warn("SendGroupEmail(): no recipients or no SMTP server for " + subject);
                    return false;
                }
                // A trailing backslash is trimmed from the server and port values, so 'smtp.host\'
                // still works. An invalid From address makes MailAddress throw, which ends as
                // false.
                using (var message = new MailMessage { Subject = subject, Body = content, IsBodyHtml = isHtml, Priority = highPriority ? MailPriority.High : MailPriority.Normal })
                using (var client = new SmtpClient(server.Trim().TrimEnd('\\')))
                {
                    message.From = new MailAddress(SystemSettingsHelper.GetSystemSetting(connectionString, "Smtp From Email"));
                    to.ForEach(message.To.Add);
                    // A missing or unparsable port leaves the SmtpClient default port in place.
                    if (int.TryParse(SystemSettingsHelper.GetSystemSetting(connectionString, "Smtp Port")?.Trim().TrimEnd('\\'), out int port))
                    {
                        client.Port = port;
                    }
                    var user = SystemSettingsHelper.GetSystemSetting(connectionString, "Smtp User");
                    // With no Smtp User, the mail is sent without credentials.
                    if (!string.IsNullOrEmpty(user))
                    {
                        client.Credentials = new NetworkCredential(user, SystemSettingsHelper.GetSystemSetting(connectionString, "Smtp Password"));
                    }
                    client.Send(message);
                }
                return true;
            }
            catch (Exception ex)
            {
                _Log.Error("SendGroupEmail(): unable to send " + subject + " to " + recipients, ex);
                return false;
            }
        }
    }
}
