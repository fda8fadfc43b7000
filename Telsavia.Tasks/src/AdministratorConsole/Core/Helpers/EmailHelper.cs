using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using Telsavia.Tasks;
using Telsavia.Tasks.DataAccess;

namespace AdministratorConsole.Core.Helpers
{
    /// <summary>
    /// Sends one of the administrator's e-mail templates: "&lt;EmailType&gt;.html" in the template
    /// folder, whose &lt;title&gt; is the subject and whose [Token] marks are replaced from tokens.
    /// The "fromEmail" and "toEmail" tokens address the mail ("Smtp From Email" when no sender is
    /// given).
    /// </summary>
    public static class EmailHelper
    {
        private static readonly log4net.ILog _log = log4net.LogManager.GetLogger(typeof(EmailHelper));

        public static bool SendEmail(string connectionString, string templateFolder, EmailType type, IDictionary<string, string> tokens)
        {
            try
            {
                string templateFile = Path.Combine(templateFolder, type + ".html");
                if (!File.Exists(templateFile))
                {
                    _log.Warn("No e-mail template for " + type + ": " + templateFile);
                    return false;
                }

                string body = File.ReadAllText(templateFile);
                foreach (var token in tokens)
                    body = Regex.Replace(body, Regex.Escape("[" + token.Key + "]"), (token.Value ?? "").Replace("$", "$$"), RegexOptions.IgnoreCase);

                Match title = Regex.Match(body, "<title>(.*?)</title>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
                string subject = title.Success ? title.Groups[1].Value.Trim() : type.ToString();

                string from, to;
                if (!tokens.TryGetValue("fromEmail", out from) || String.IsNullOrEmpty(from))
                    from = new Settings(connectionString).Get("Smtp From Email", "");
                if (!tokens.TryGetValue("toEmail", out to) || String.IsNullOrEmpty(to))
                {
                    _log.Warn("No recipients for the " + type + " e-mail.");
                    return false;
                }
                return EmailUtility.SendMail(from, to, subject, body, true, false);
            }
            catch (Exception e)
            {
                _log.Error("Unable to send the " + type + " e-mail.", e);
                return false;
            }
        }
    }
}
