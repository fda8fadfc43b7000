/*
 * Sends the "OAuth token invalid" email at most once per instance until ResetEmail clears the sent
 * flag. The message is built from a dictionary of template replacements filled from settings, the
 * machine name, the assembly version and the schedule manager's base URL. It is sent through
 * EmailHelper using the email template folder from settings.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using Telsavia.Tasks.DataAccess;

using log4net;
using System.Reflection;

using AdministratorConsole.Core.Helpers;

namespace Telsavia.Tasks.Alerts
{
    class OAuthNotification
    {
        /// <summary>
        /// The logger is shared by all instances and named after this class.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        
        /// <summary>
        /// While this is true, Send does nothing. Only ResetEmail sets it back to false.
        /// </summary>
        bool _sentOAuthInvalidEmail;
        private string _connStr;
        private Settings _settings;

        public OAuthNotification(string connStr, Settings settings)
        {
            _connStr = connStr;
            _settings = settings;
        }

        
        /// <summary>
        /// Callers can call this on every failed token check, because repeat calls are suppressed
        /// by the sent flag.
        /// </summary>
        public void Send(string printableToken)
        {
            sendInvalidOAuthNotification(printableToken);
        }

        /// <summary>
        /// Call this once the token is valid again, so that a later failure sends a new email.
        /// </summary>
        public void ResetEmail()
        {
            _sentOAuthInvalidEmail = false;
        }

        /// <summary>
        /// The steps run in order: check the flag, build the replacements, send, then set the flag.
        /// </summary>
        private void sendInvalidOAuthNotification(string printableToken)
        {
            if (_sentOAuthInvalidEmail)
                return;

            // The setting name and the fallback address are passed to Settings.Get; the same
            // fallback is used for the sender below.
            var emails = _settings.Get("OAuth Notification Emails", "alerts@mail.example");

            // The keys must match the placeholders in the OAuthInvalidNotification template. The
            // date uses the server's local time and short date format.
            Dictionary<string, string> replacements =
                        new Dictionary<string, string>()
                        {
                            {"DalrafenVersion", System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString() },
                            {"fromEmail", _settings.Get("Smtp From Email", "alerts@mail.example") },
                            {"toEmail", emails },
                            {"Server", Environment.MachineName},
                            {"OAuthType", MonitorConsts.BIM360_OAUTH_TOKEN_IDENTIFIER },
                            {"InvalidDate", DateTime.Now.ToShortDateString() },
                            {"SERVERURL", ScheduleManager.Instance.BaseUrl}
                        };
            // An empty or null token still produces an email, with "(UNKNOWN)" in its place.
            if ( !string.IsNullOrEmpty(printableToken) )
            {
                replacements["Token"] = printableToken;
            }
            else
            {
                replacements["Token"] = "(UNKNOWN)";
            }

            // The token is logged after the fallback is applied, so the log shows the same text as
            // the email.
            log.Info($"Sending OAuth Invalid Email about token: {replacements["Token"]}");

            // The template folder comes from settings, with a fixed fallback path under the web
            // root.
            var result = AdministratorConsole.Core.Helpers.EmailHelper.SendEmail(_connStr, _settings.Get("Email Template Folder", @"C:\inetpub\wwwroot\CentralAdministrator\EmailTemplates\"),
                            EmailType.OAuthInvalidNotification, replacements);

            // The flag is set whether or not the send succeeded, so a failed send is not retried
            // until ResetEmail runs.
            _sentOAuthInvalidEmail = true;
            // A failure is only logged at Info level; no exception reaches the caller.
            if (result == false)
                log.Info("Failed to send invalid OAuth notification email!");
        }
    }
}
