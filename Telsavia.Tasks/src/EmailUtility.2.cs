/*
 * Sends mail either over SMTP with MailKit or through an HTTP email service called with RestSharp,
 * choosing on every call by reading a flag from a database settings table. Initialize stores and
 * validates the SMTP settings and the connection string; without a connection string the service
 * route is never taken. SendGroupMail turns users into a comma-joined address string and hands it
 * to SendMail, which routes to SendSMTPMail or SendVelbedorMail. The service route reads its base
 * URL and source application from the same table on each send, and gates sends on a health result
 * kept in static fields for one minute.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using log4net;
using MailKit.Net.Smtp;
using MailKit.Security;
using MimeKit;
using Newtonsoft.Json;
using RestSharp;

namespace Telsavia.Tasks
{
    public static class EmailUtility
    {
        /// <summary>
        /// Held for the whole SMTP send, so across threads only one message at a time is built,
        /// connected, sent and disposed; the service route does not take it.
        /// </summary>
        private static object _lockObject = new object();

        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Null until Initialize runs; while null, SendSMTPMail throws instead of returning false.
        /// </summary>
        private static EmailServerSettings _EmailSettings;

        /// <summary>
        /// Sender used by the SMTP route when the caller passes a null or empty fromName; the
        /// service route never reads it.
        /// </summary>
        private static string _FromEmail = "notifications@mailhost.example";

        /// <summary>
        /// Null or empty makes IsVelbedorEmailEnabled return false without touching the database,
        /// so every send goes over SMTP.
        /// </summary>
        private static string _connectionString;
        /// <summary>
        /// Starting at MinValue makes the elapsed time exceed one minute, so the first health check
        /// always sends a request.
        /// </summary>
        private static DateTime _lastHealthCheck = DateTime.MinValue;
        /// <summary>
        /// Returned without a request while the last check is less than one minute old.
        /// </summary>
        private static bool _lastHealthCheckOK = false;
        /// <summary>
        /// Both paths are resolved against the BaseUrl read from the settings table.
        /// </summary>
        private const string VELBEDOR_SEND_EMAIL_RESOURCE = "/api/SendEmail";
        private const string VELBEDOR_HEALTH_CHECK_RESOURCE = "/api/Health";

        public static string FromEmail
        {
            get { return _FromEmail; }
            set
            {
                // Setting this null or empty makes SMTP sends without a fromName log "Unable to
                // find from sender" and return false.
                _FromEmail = value;
            }
        }

        /// <summary>
        /// The settings are stored before CheckValid runs, so when it throws ArgumentException the
        /// invalid object is already in place. The default empty connection string leaves only the
        /// SMTP route.
        /// </summary>
        public static void Initialize(EmailServerSettings settings, string connectionString = "")
        {
            _EmailSettings = settings;
            _EmailSettings.CheckValid();
            _connectionString = connectionString;
        }

        /// <summary>
        /// Send an email to a group of users
        /// </summary>
        /// <param name="fromName">Source of email (null if default)</param>
        /// <param name="toUsers">email address of recipients</param>
        /// <param name="subject">Mail subject</param>
        /// <param name="body">Mail Body</param>
        /// <param name="isBodyHTML">Body is HTML formatted</param>
        /// <param name="isImportant">true if critical</param>
        /// <param name="filterForReceivingEmails">If True, will filter out users who don't want to receive emails</param>
        public static bool SendGroupMail(string fromName, IList<RevitUser> toUsers,
            string subject, string body, bool isBodyHTML, bool isImportant, bool filterForReceivingEmails = true)
        {
            List<string> emailList = new List<string>();
            // With filtering, null entries are skipped and only users with ReceivesEmails set are
            // added; without it every entry's Email is added as it stands.
            if (filterForReceivingEmails)
            {
                foreach (var user in toUsers)
                {
                    if (null != user)
                    {
                        if (user.ReceivesEmails)
                        {
                            emailList.Add(user.Email);
                        }
                    }
                    else
                    {
                        // a null entry has no address to add
                        continue;
                    }
                }
            }
            else
            {
                // just add them by email
                emailList.AddRange(toUsers.Select(u => u.Email));
            }

            // Example: three users, one null and two with ReceivesEmails false, leave an empty
            // list, so nothing is sent, the skip is logged and the result is false.
            if (emailList.Count > 0)
            {
                // Both routes split this comma-joined string again with InternetAddressList.Parse.
                return SendMail(fromName, String.Join(",", emailList), subject, body, isBodyHTML, isImportant);
            }
            else
            {
                // The null-conditional lets null entries appear as empty items in the logged list.
                log.Info($"No users to retrieve group email after filtering in {String.Join(",", toUsers.Select(u => u?.Email))}");
                return false;
            }
        }

        /// <summary>
        /// Method to send email to a group.
        /// </summary>
        /// <param name="fromName">Source of email (null if default)</param>
        /// <param name="toNames">email address of recipients</param>
        /// <param name="subject">Mail subject</param>
        /// <param name="body">Mail Body</param>
        /// <param name="isBodyHTML">Body is HTML formatted</param>
        /// <param name="isImportant">true if critical</param>
        public static bool SendMail(string fromName, string toNames,
            string subject, string body, bool isBodyHTML, bool isImportant)
        {
            // Checked on every call, so each send reads the database and a change to the setting
            // applies from the next send. fromName is dropped on the service route.
            if (IsVelbedorEmailEnabled())
            {
                return SendVelbedorMail(toNames, subject, body, isBodyHTML, isImportant);
            }
            else
            {
                return SendSMTPMail(fromName, toNames, subject, body, isBodyHTML, isImportant);
            }
        }

        private static bool SendSMTPMail(string fromName, string toNames, string subject, string body, bool isBodyHTML, bool isImportant)
        {
            // The only SMTP failure raised as an exception; every later failure is logged and
            // returned as false.
            if (_EmailSettings == null)
            {
                throw new System.ApplicationException("Please initialize the Email Server Settings before use!");
            }

            try
            {
                // Checked again on each send because the settings object has public setters and
                // can change after Initialize.
                _EmailSettings.CheckValid();
            }
            catch (Exception ex)
            {
                log.Error("Error in EmailSettings", ex);
                return false;
            }

            // make sure email address is valid
            string validFromName = fromName;
            if (String.IsNullOrEmpty(validFromName))
            {
                validFromName = _FromEmail;
            }

            if (String.IsNullOrEmpty(validFromName))
            {
                log.Error("Unable to find from sender");
                return false;
            }

            if (String.IsNullOrEmpty(toNames))
            {
                log.Error("Unable to find to address");
                return false;
            }


            // send the message
            try
            {
                // The lock covers building the message as well as connecting, authenticating and
                // sending.
                lock (_lockObject)
                {
                    var message = new MimeMessage();

                    // sender
                    message.From.Add(MailboxAddress.Parse(validFromName));

                    // recipients
                    message.To.AddRange(InternetAddressList.Parse(toNames));

                    // subject
                    message.Subject = subject;

                    // priority
                    if (isImportant)
                    {
                        // Otherwise MimeKit's default priority is left in place.
                        message.Priority = MessagePriority.Urgent;
                    }

                    // body
                    message.Body = new TextPart(isBodyHTML ? MimeKit.Text.TextFormat.Html : MimeKit.Text.TextFormat.Plain)
                    {
                        Text = body
                    };
                    
                    // Add auto-responder header to help prevent auto-reply loops
                    message.Headers.Add("X-Auto-Response-Suppress", "OOF");

                    // getSmtpClient returns a connected, possibly authenticated client; disposing
                    // it after one message means each send opens a new connection.
                    using (var client = getSmtpClient(_EmailSettings))
                    {
                        client.Send(message, default, null);
                    }

                    log.Debug($"Sent Email {subject} to {toNames}");
                }
                // Reached only when Send returned; bad addresses, connection and authentication
                // errors all land in the catch and give false.
                return true;
            }
            catch (Exception ex)
            {
                log.Error("Error sending email", ex);
                return false;
            }
        }

        /// <summary>
        /// Takes no sender, so the service decides the From address; IsHtmlContent and IsUrgent
        /// come from the arguments, not from the model.
        /// </summary>
        private static bool SendVelbedorMail(string toNames, string subject, string body, bool isBodyHTML, bool isImportant)
        {
            log.Info($"SendEmail() - Using Velbedor Email Service");

            // The model comes back even when reading the settings failed, so its fields may be
            // null here.
            var velbedorEmailModel = GetVelbedorEmailModel();
            var emailRequest = new VelbedorEmailRequest
            {
                BodyContent = body,
                IsHtmlContent = isBodyHTML,
                IsUrgent = isImportant,
                Subject = subject,
                SourceApplication = velbedorEmailModel.SourceApplication
            };

            var recipients = InternetAddressList.Parse(toNames)
                .Select(a => a.ToString());
            foreach (var recipient in recipients)
            {
                emailRequest.Recipients.Add(new VelbedorEmailRecipient { EmailAddress = recipient });
            }

            // Success is reported when the returned message is empty. An unhealthy service, a
            // non-OK response or an exception caught inside SendVelbedorEmail produces a message.
            return string.IsNullOrEmpty(SendVelbedorEmail(velbedorEmailModel, emailRequest));
        }

        /// <summary>
        /// Returns an empty string unless the service is unhealthy, the response is not OK or an
        /// exception is caught, in which case it returns a fixed text.
        /// </summary>
        private static string SendVelbedorEmail(VelbedorEmailModel model, VelbedorEmailRequest emailRequest)
        {
            // Empty means success to SendVelbedorMail; each failure branch replaces it with a
            // fixed text.
            var errorMessage = string.Empty;
            try
            {
                // The health check runs inside the try, so an exception from it becomes "The
                // service is unavailable." rather than escaping.
                if (!IsVelbedorEmailHealthy(model))
                {
                    log.Error("Velbedor Email Service - The service is unhealthy.");
                    errorMessage = "The service is unhealthy.";
                    return errorMessage;
                }

                var client = new RestClient(model.BaseUrl);
                // Posts the request serialized as JSON to BaseUrl plus SendEmailResource.
                var request = new RestRequest(model.SendEmailResource, Method.POST).AddJsonBody(emailRequest);
                var response = client.Post(request);
                log.Info($"Velbedor Email Service - Send Email. Status Code: {response.StatusCode}, Body: {response.Content}.");
                // Only 200 counts as accepted; a 202 or 204 still yields "The service did not
                // accept the email."
                if (response.StatusCode != System.Net.HttpStatusCode.OK)
                {
                    log.Error($"Velbedor Email Service - Send Email. Failed with status code: {response.StatusCode}");
                    errorMessage = "The service did not accept the email.";
                }
            }
            catch (Exception ex)
            {
                log.Error("Velbedor Email Service - Send Email. There was an unexpected error: " + ex.Message, ex);
                errorMessage = "The service is unavailable.";
            }

            return errorMessage;
        }

        private static bool IsVelbedorEmailEnabled()
        {
            if (string.IsNullOrEmpty(_connectionString))
                return false;

            // Stays false on any error, so a failed lookup silently falls back to SMTP.
            var isImagnitEnabled = false;
            try
            {
                using (var context = new TaskDataClassesDataContext(_connectionString))
                {
                    // All rows are loaded first, so the name match uses the in-memory
                    // case-insensitive comparison rather than the database's.
                    var systemSettings = context.SystemSettings.ToList();
                    // Single throws when zero or several rows match, which the catch turns into
                    // false. TryParse accepts "true" in any case; a value like "yes" leaves false.
                    bool.TryParse(systemSettings.Single(x => x.Name.Equals("EmailSettings.VelbeDor", StringComparison.InvariantCultureIgnoreCase)).Value, out isImagnitEnabled);
                }
            }
            catch(Exception ex)
            {
                log.Error($"There was an error reading the value for EmailSettings.VelbeDor: " + ex.Message + " ", ex);
            }

            return isImagnitEnabled;
        }

        private static VelbedorEmailModel GetVelbedorEmailModel()
        {
            // Fields assigned before a failing lookup keep their values; later ones stay unset.
            var model = new VelbedorEmailModel();

            try
            {
                using (var context = new TaskDataClassesDataContext(_connectionString))
                {
                    var systemSettings = context.SystemSettings.ToList();
                    // Looked up first, so if it throws, neither resource path nor
                    // SourceApplication is set.
                    model.BaseUrl = systemSettings.Single(x => x.Name.Equals("EmailSettings.BaseUrl", StringComparison.InvariantCultureIgnoreCase)).Value;
                    model.HealthResource = VELBEDOR_HEALTH_CHECK_RESOURCE;
                    model.IsHtmlContent = true;
                    model.IsUrgent = false;
                    model.SendEmailResource = VELBEDOR_SEND_EMAIL_RESOURCE;
                    model.SourceApplication = systemSettings.Single(x => x.Name.Equals("EmailSettings.SourceApplication", StringComparison.InvariantCultureIgnoreCase)).Value;
                }
            }
            catch (Exception ex)
            {
                log.Error($"There was an error getting Velbedor Email Settings: " + ex.Message + " ", ex);
            }

            return model;
        }

        private static bool IsVelbedorEmailHealthy(VelbedorEmailModel model)
        {
            // Compared in local time against the previous check's timestamp.
            var timeSinceLastHealthCheck = DateTime.Now - _lastHealthCheck;
            // Example: last check at 10:00:00; a call at 10:00:40 returns the cached result, one
            // at 10:01:05 sends a new request.
            if (timeSinceLastHealthCheck > TimeSpan.FromMinutes(1)) // Cache for 1 minute
            {
                // Stamped before the request, so if the request throws the old health value stays
                // cached and no retry happens for a minute.
                _lastHealthCheck = DateTime.Now;
                var client = new RestClient(model.BaseUrl);
                var request = new RestRequest(model.HealthResource, DataFormat.Json);
                var response = client.Get<VelbedorEmailHealthCheck>(request);
                // Requires both a 200 and a Status of "Healthy" in any case; the individual Checks
                // list is not consulted.
                var isHealthy = response.StatusCode == System.Net.HttpStatusCode.OK && response.Data.Status.Equals("Healthy", StringComparison.InvariantCultureIgnoreCase);
                var logMessage = $"Velbedor Email Service - Health Check. Status Code: {response.StatusCode}, Body: {response.Content}";
                log.Info(logMessage);
                _lastHealthCheckOK = isHealthy;
                return isHealthy;
            }
            else
            {
                log.Debug("Email HealthCheck too recently: " + timeSinceLastHealthCheck.ToString() +" returning previous health: " + _lastHealthCheckOK.ToString());
                return _lastHealthCheckOK;
            }
        }

        /// <summary>
        /// Create an SmtpClient for a set of settings. NOTE: It is the callers responsibility to Dispose()
        /// of this when finished.
        /// </summary>
        private static SmtpClient getSmtpClient(EmailServerSettings settings)
        {
            var client = new SmtpClient();
            // UseSSL selects StartTls, otherwise no TLS is negotiated; Port is passed unchanged.
            client.Connect(settings.ServerName, settings.Port, settings.UseSSL ? SecureSocketOptions.StartTls : SecureSocketOptions.None);
            // With the constructor defaults UseDefaultCreds is true, so no authentication is
            // attempted.
            if (settings.UseSpecificCredentials)
            {
                client.Authenticate(settings.AuthUser, settings.AuthPassword);
            }

            return client;
        }
    }
}
