/*
 * Sends email through one of two routes and keeps a process-wide exception history. Callers first
 * call Initialize to store SMTP settings and a database connection string. SendGroupMail narrows a
 * user list to addresses and passes them to SendMail. On every call, SendMail reads a flag from
 * the SystemSettings table to choose between a REST email service (RestSharp) and direct SMTP
 * (MailKit). The REST route loads its base URL from the same table and checks a health endpoint at
 * most once a minute, caching the result in static fields. ExceptionCounts shares static counters
 * across instances and ends the process when exceptions arrive too often.
 */
using System;
using log4net;
using System.Security.AccessControl;
using System.Reflection;
using System.Linq;
using System.Collections.Generic;
using MimeKit;
using System.Web;
using System.Xml.Linq;
using System.Data.Linq;
using System.Text;
using MailKit.Net.Smtp;
using MailKit.Security;
using MailKit;
using RestSharp;
using System.Net;

namespace Telsavia.Tasks
{
    /// <summary>
    /// All state is static, so every caller shares the settings, connection string, lock and health
    /// cache below.
    /// </summary>
    public static class EmailUtility
    {
        /// <summary>
        /// Stays empty unless Initialize supplies it; while empty, IsVelbedorEmailEnabled returns
        /// false and every send goes through SMTP.
        /// </summary>
        private static string _connectionString;
        /// <summary>
        /// Null until Initialize runs; the SMTP path throws ApplicationException rather than
        /// returning false in that case.
        /// </summary>
        private static EmailServerSettings _EmailSettings;
        private const string VELBEDOR_SEND_EMAIL_RESOURCE = "/api/SendEmail";
        private const string VELBEDOR_HEALTH_CHECK_RESOURCE = "/api/Health";

        /// <summary>
        /// Read only by the SMTP path, as the sender when fromName is null or empty; the REST
        /// request carries no sender field.
        /// </summary>
        public static string FromEmail { get => _FromEmail; set => _FromEmail = value; }
    
        /// <summary>
        /// Serializes SMTP sends only; the health-check fields below are read and written outside
        /// this lock.
        /// </summary>
        private static object _lockObject = new object();
        /// <summary>
        /// MinValue makes the first health check always probe, because the elapsed time is far
        /// beyond one minute.
        /// </summary>
        private static DateTime _lastHealthCheck = DateTime.MinValue;
        /// <summary>
        /// Returned without a network call whenever the last probe is less than a minute old.
        /// </summary>
        private static bool _lastHealthCheckOK = default(bool);
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private static string _FromEmail = "dalrafen@sender.example"; // this is the default, however it can be over ridden by someone who knows how to send email!

        /// <summary>
        /// Each call replaces both values; the empty default for connectionString keeps the REST
        /// route disabled.
        /// </summary>
        public static void Initialize(EmailServerSettings settings, string connectionString = "")
        {
            _EmailSettings = settings;
            _connectionString = connectionString;
        }

        /// <summary>
        /// A helper which takes a list of users, and restricts to users which have turned check boxes for receiving email, and then calls SendMail
        /// </summary>
        public static bool SendGroupMail(String fromName, IList<RevitUser> toUsers, String subject, String body, Boolean isBodyHTML, Boolean isImportant, Boolean filterForReceivingEmails = true)
        {
            // The addresses are joined with commas below, and both send paths split that string
            // back into addresses with MimeKit's InternetAddressList parsing.
            var emails = new List<string>();

            // With filtering on, null entries are skipped with a warning and users whose
            // ReceivesEmails is false are dropped.
            if (filterForReceivingEmails)
            {
                foreach (RevitUser revitUser in toUsers)
                {
                    if (revitUser != null)
                    {
                        if (revitUser.ReceivesEmails)
                        {
                            emails.Add(revitUser.Email);

                        } //if user receives mails
                    }
                    else
                    {
                        log.Warn("Skipping empty user entry in group email list");
                    }
                } //for each user
            } //restrict email list
            else
            {
                // Without filtering, no entry is checked, so a null user here throws
                // NullReferenceException instead of being skipped.
                emails.AddRange(toUsers.Select(u => u.Email));
            }

            // For example, three users where one is null and one has opted out leave one address,
            // and SendMail gets that single address; if none remain, nothing is sent and false is
            // returned.
            if (emails.Count > 0)
            {
                return SendMail(fromName, String.Join(",", emails), subject, body, isBodyHTML, isImportant);
            } //if count is greater than 0, then send
            else
            {
                // The null-conditional u?.Email keeps this log line from throwing on null entries.
                log.Info("No users to retrieve group email after filtering in " + String.Join(",", toUsers.Select(u => u?.Email)));
            }
            return false;
        }

        /// <summary>
        /// This sends an email to a toNames  and takes a semi-colan to seperated list of names to be added to the 'ToAddress' field
        /// </summary>
        public static bool SendMail(String fromName, String toNames, String subject, String body, Boolean isBodyHTML, Boolean isImportant)
        {
            // The route is decided by a database read on each call, so changing the setting takes
            // effect without restarting; the REST route ignores fromName.
            if (IsVelbedorEmailEnabled())
            {
                return SendVelbedorMail(toNames, subject, body, isBodyHTML, isImportant);
            }
            else
            {
                return SendSMTPMail(fromName, toNames, subject, body, isBodyHTML, isImportant);
            }
        }

        /// <summary>
        /// Returns false on invalid settings, a missing sender or recipient, or any error while
        /// building or sending; it throws only when Initialize has not set the settings.
        /// </summary>
        private static bool SendSMTPMail(string fromName, String toNames, String subject, String body, Boolean isBodyHTML, Boolean isImportant)
        {
            if (_EmailSettings == null)
            {
                throw new System.ApplicationException("Please initialize the Email Server Settings before use!");
            }

            // CheckValid reports problems by throwing ArgumentException; here that becomes a
            // logged false.
            try
            {
                _EmailSettings.CheckValid();
            }
            catch (Exception ex)
            {
                log.Error("Error in EmailSettings", ex);
                return false;
            }

            String fromAddress;

            // The sender is fromName if set, otherwise FromEmail; despite its name, fromName goes
            // to MailboxAddress.Parse, and a parse failure is caught below and returns false.
            fromAddress = fromName;
            if (string.IsNullOrEmpty(fromAddress))
            {
                fromAddress = _FromEmail;
            }
            if (string.IsNullOrEmpty(fromAddress))
            {
                log.Error("Unable to find from sender");
                return false;
            }

            if (string.IsNullOrEmpty(toNames))
            {
                log.Error("Unable to find to address");
                return false;
            }

            try
            {
                // Building, connecting and sending all happen inside the lock, so only one SMTP
                // send runs at a time across threads.
                lock (_lockObject)
                {
                    var message = new MimeMessage();
                    message.From.Add(MailboxAddress.Parse(fromAddress));
                    message.To.AddRange(InternetAddressList.Parse(toNames));
                    message.Subject = subject;
                    // Only important mail gets Urgent priority; other mail keeps MimeKit's
                    // default.
                    if (isImportant)
                        message.Priority = MessagePriority.Urgent;
                    message.Body = new TextPart(isBodyHTML ? MimeKit.Text.TextFormat.Html : MimeKit.Text.TextFormat.Text)
                    {

                        Text = body
                    };
                    // The OOF value asks receiving mail systems not to send out-of-office
                    // auto-replies to this message.
                    message.Headers.Add("X-Auto-Response-Suppress", "OOF");
                    // getSmtpClient returns a client that is already connected and, if configured,
                    // authenticated; the using block disposes it after the single send.
                    using (var client = getSmtpClient(_EmailSettings))
                    {
                        client.Send(message);
                    }

                    log.Debug("Sent Email " + subject + " to " + toNames);
                }
                // True means the SMTP server accepted the message, not that it was delivered.
                return true;
            }
            catch (Exception ex)
            {
                log.Error("Error sending email", ex);
                return false;
            }
        }

        /// <summary>
        /// Returns true only when SendVelbedorEmail reports an empty error string; bad recipient
        /// input returns false before any network call.
        /// </summary>
        private static bool SendVelbedorMail(string toNames, string subject, string body, bool isBodyHTML, bool isImportant)
        {
            log.Info("SendEmail() - Using Velbedor Email Service");

            // Re-read from the database on every send; on a read failure it logs and returns a
            // partly filled model instead of throwing.
            var model = GetVelbedorEmailModel();

            // IsHtmlContent and IsUrgent come from the arguments; the model's own IsHtmlContent
            // and IsUrgent values are not used here.
            var emailRequest = new VelbedorEmailRequest
            {
                BodyContent = body,
                IsHtmlContent = isBodyHTML,
                IsUrgent = isImportant,
                Subject = subject,
                SourceApplication = model.SourceApplication,
            };

            if (string.IsNullOrEmpty(toNames))
            {
                log.Error("SendEmail() - No recipients found.");
                return false;
            }

            InternetAddressList ToDestinations;
            // TryParse returns false on malformed input rather than throwing, and a list that
            // parses to zero entries is also rejected; each parsed address becomes one recipient
            // through its ToString form, and Name is left unset.
            if (MimeKit.InternetAddressList.TryParse(toNames, out ToDestinations))
            {
                if (ToDestinations.Count == 0)
                {
                    log.Error("SendEmail() - InternetAddressList does not contain any emails.");
                    return false;
                }

                foreach (var toDestination in ToDestinations.Select(a => a.ToString()))
                {
                    emailRequest.Recipients.Add(new VelbedorEmailRecipient(){ EmailAddress = toDestination });
                }
            }
            else
            {
                log.Error("SendEmail() - InternetAddressList in incorrect format.");
                return false;
            }

            // Empty string means success; any other value is a readable reason for failure.
            var ret = SendVelbedorEmail(model, emailRequest);

            return string.IsNullOrEmpty(ret);
        }

        /// <summary>
        /// Reports failure as a message string instead of an exception; the health gate runs first,
        /// and any exception, including one from the health probe, becomes "The service is
        /// unavailable."
        /// </summary>
        private static string SendVelbedorEmail(VelbedorEmailModel model, VelbedorEmailRequest emailRequest)
        {
            var ret = string.Empty;
            try
            {
                if (!IsVelbedorEmailHealthy(model))
                {
                    log.Error("Velbedor Email Service - The service is unhealthy.");
                    return "The service is unhealthy.";
                }

                log.Debug("Sending " + emailRequest.Subject + " email to " + model.Recipients);

                var client = new RestClient(model.BaseUrl);
                var request = new RestRequest(model.SendEmailResource, Method.POST);
                _ = request.AddJsonBody(emailRequest);
                // Only 200 counts as success; a 202, for example, yields "The service returned
                // status code Accepted." because the enum is formatted by name.
                var response = client.Post(request);
                log.Info(string.Format("Velbedor Email Service - Send Email. Status Code: {0}, Body: {1}.", response.StatusCode, response.Content));

                if (response.StatusCode != HttpStatusCode.OK)
                {
                    log.Error(string.Format("Velbedor Email Service - Send Email. Failed with status code: {0}", response.StatusCode));
                    ret = string.Format("The service returned status code {0}.", response.StatusCode);
                }
            }
            catch (Exception ex)
            {
                log.Error("Velbedor Email Service - Send Email. There was an unexpected error: " + ex.Message, ex);
                ret = "The service is unavailable.";
            }
            return ret;
        }

        /// <summary>
        /// Loads the whole SystemSettings table and matches the name ignoring case; a missing or
        /// duplicated row makes Single throw, which is logged and gives false, and a value that is
        /// not "true" or "false" also leaves false.
        /// </summary>
        private static bool IsVelbedorEmailEnabled()
        {
            if (string.IsNullOrEmpty(_connectionString))
            {
                return false;
            }

            bool ret = false;
            try
            {
                using (TaskDataClassesDataContext DC = new TaskDataClassesDataContext(_connectionString))
                {
                    bool.TryParse(DC.SystemSettings.ToList().Single(x => x.Name.Equals("EmailSettings.VelbeDor", StringComparison.InvariantCultureIgnoreCase)).Value, out ret);
                }

            }
            catch (Exception ex)
            {
                log.Error("There was an error reading the value for EmailSettings.VelbeDor: " + ex.Message + " ", ex);
                return ret;
            }
            return ret;
        }

        /// <summary>
        /// BaseUrl and SourceApplication come from the database and both resource paths from
        /// constants; if SourceApplication is missing, BaseUrl is already set when the exception is
        /// caught.
        /// </summary>
        private static VelbedorEmailModel GetVelbedorEmailModel()
        {
            var emailModel = new VelbedorEmailModel();
            try
            {
                using (TaskDataClassesDataContext DC = new TaskDataClassesDataContext(_connectionString))
                {
                    var list = DC.SystemSettings.ToList();

                    emailModel.BaseUrl = list.Single(x => x.Name.Equals("EmailSettings.BaseUrl", StringComparison.InvariantCultureIgnoreCase)).Value;
                    emailModel.HealthResource = VELBEDOR_HEALTH_CHECK_RESOURCE;
                    emailModel.IsHtmlContent = true;
                    emailModel.IsUrgent = false;
                    emailModel.SendEmailResource = VELBEDOR_SEND_EMAIL_RESOURCE;
                    emailModel.SourceApplication = list.Single(x => x.Name.Equals("EmailSettings.SourceApplication", StringComparison.InvariantCultureIgnoreCase)).Value;
                }
            }
            catch (Exception ex)
            {
                log.Error("There was an error getting Velbedor Email Settings: " + ex.Message + " ", ex);
                return emailModel;
            }
            return emailModel;
        }

        /// <summary>
        /// The probe runs at most once per minute: a call 40 seconds after the last probe returns
        /// the cached result, while one 65 seconds after probes again. The timestamp is set before
        /// the request, so a probe that throws still starts a new one-minute window and leaves the
        /// previous cached result in place.
        /// </summary>
        private static bool IsVelbedorEmailHealthy(VelbedorEmailModel model)
        {
            var timeSinceLast = DateTime.Now - _lastHealthCheck;
            if (timeSinceLast > TimeSpan.FromMinutes(1))
            {
                _lastHealthCheck = DateTime.Now;
                var client = new RestClient(model.BaseUrl);
                var request = new RestRequest(model.HealthResource, Method.GET);
                request.RequestFormat = RestSharp.DataFormat.Json;
                var resp = client.Execute<VelbedorEmailHealthCheck>(request);
                // Healthy requires both a 200 status and a Status of "Healthy" ignoring case; the
                // individual Checks are not examined, and Data is read only after the status test
                // passes.
                var lastHealthOK = (resp.StatusCode == HttpStatusCode.OK && resp.Data.Status.Equals("Healthy", StringComparison.InvariantCultureIgnoreCase));
                var healthMessage = string.Format("Velbedor Email Service - Health Check. Status Code: {0}, Body: {1}", resp.StatusCode, resp.Content);
                log.Info(healthMessage);
                _lastHealthCheckOK = lastHealthOK;
                return lastHealthOK;
            }
            else
            {
                log.Debug("Email HealthCheck too recently: " + timeSinceLast.ToString() + " returning previous health: " + _lastHealthCheckOK.ToString());
                return _lastHealthCheckOK;
            }
        }

        /// <summary>
        /// This method uses the given settings to configure the SMTP Client
        /// </summary>
        private static SmtpClient getSmtpClient(EmailServerSettings settings)
        {
            // UseSSL selects STARTTLS, which upgrades a plain connection, never TLS on connect;
            // authentication happens only when specific credentials are in use, and the caller
            // owns and disposes the client.
            var client = new SmtpClient();
            
            client.Connect(settings.ServerName, settings.Port, settings.UseSSL ? SecureSocketOptions.StartTls : SecureSocketOptions.None);

            if (settings.UseSpecificCredentials)
            {
                client.Authenticate(settings.AuthUser, settings.AuthPassword);
            }


            return client;
        }
    }


    /// <summary>
    /// A new instance uses port 25, no TLS and default credentials, so it never authenticates
    /// unless UseDefaultCreds is cleared.
    /// </summary>
    public class EmailServerSettings
    {
        public String ServerName { get; set; }
        public Int32 Port { get; set; }
        public Boolean UseSSL { get; set; }
        public String AuthUser { get; set; }
        public String AuthPassword { get; set; }

        /// <summary>
        /// The internal setter means only code in this assembly can switch specific credentials on;
        /// UseSpecificCredentials is simply its inverse.
        /// </summary>
        public Boolean UseDefaultCreds { get; internal set; }
        public Boolean UseSpecificCredentials
        {
            get
            {
                return !UseDefaultCreds;
            }
            
        }

        public EmailServerSettings()
        {
            Port = 25;
            UseSSL = false;
            UseDefaultCreds = true;
        }

        /// <summary>
        /// This throws an argument exception if the email settings are not valid
        /// </summary>
        public void CheckValid()
        {
            // Only negative ports are rejected, so port 0 passes; with specific credentials, the
            // user name must be non-empty but an empty password is accepted, and only a null
            // password is refused.
            if (String.IsNullOrEmpty(ServerName))
            {
                throw new ArgumentException("The Email Server Name cannot be empty!");
            }
            if (Port < 0)
            {
                throw new ArgumentException("The port must be positive, and preferably 25 or above");
            }
            if (UseSpecificCredentials)
            {
                if (String.IsNullOrEmpty(AuthUser))
                {
                    throw new ArgumentException("If 'Use Authorization' is set for Email, you must specify a valid user name");
                }
                
                if (AuthPassword == null)
                {
                    throw new ArgumentException("If 'Use Authorization' is set for Email, you must specify a password");
                }
            }
        }

        public override string ToString()
        {
            // The user name is shown but the password is always replaced by asterisks, so this
            // string can be logged.
            return String.Format("Email Settings: {0}:{1} (SSL:{2})(Auth:{3})",
                ServerName,
                Port,
                UseSSL,
                (UseSpecificCredentials ? "Yes/" + AuthUser + "/" + "****" : "No")
                );
        }
    }

    /// <summary>
    /// Holds the service location and defaults read by GetVelbedorEmailModel; SendVelbedorEmail
    /// uses BaseUrl and SendEmailResource, and IsVelbedorEmailHealthy uses HealthResource.
    /// </summary>
    public class VelbedorEmailModel
    {
        public string SourceApplication { get; set; }
        public bool IsHtmlContent { get; set; }
        public bool IsUrgent { get; set; }
        public string FromAddress { get; set; }
        public string Recipients { get; set; }
        public string BaseUrl { get; set; }
        public string SendEmailResource { get; set; }
        public string HealthResource { get; set; }
    }

    /// <summary>
    /// Serialized as the JSON body of the send request; Recipients starts as an empty list so
    /// recipients can be added without a null check.
    /// </summary>
    public class VelbedorEmailRequest
    {
        public string SourceApplication { get; set; }
        public bool IsHtmlContent { get; set; }
        public bool IsUrgent { get; set; }
        public string BodyContent { get; set; }
        public string Subject { get; set; }

        public List<VelbedorEmailRecipient> Recipients { get; set; } = new List<VelbedorEmailRecipient>();
    }

    /// <summary>
    /// The send path fills only EmailAddress.
    /// </summary>
    public class VelbedorEmailRecipient
    {
        public string Name { get; set; }
        public string EmailAddress { get; set; }
    }

    public class IndividualHealthCheck
    {
        public String Name { get; set; }
        public String Status { get; set; }
        public String Description { get; set; }
    }

    /// <summary>
    /// Deserialization target for the health endpoint; the constructor gives Checks an empty list,
    /// so it is non-null even if the response omits it.
    /// </summary>
    public class VelbedorEmailHealthCheck
    {
        public String Status { get; set; }

        public List<IndividualHealthCheck> Checks { get; set; }

        public VelbedorEmailHealthCheck()
        {
            Checks = new List<IndividualHealthCheck>();
        }
    }


    /// <summary>
    /// Tracks exceptions in static fields, so separate instances share one history and one counter.
    /// More than ten exceptions within ten minutes shut the process down, and more than two
    /// consecutive exceptions trigger the refresh callback.
    /// </summary>
    class ExceptionCounts
    {
        /// <summary>
        /// Entries are never removed; only those from the last ten minutes are counted.
        /// </summary>
        private static List<ExceptionHistoryItem> _ExceptionHistory = new List<ExceptionHistoryItem>();
        /// <summary>
        /// Changed only by IncrExceptionCount, ResetExceptionCount and the reset below; adding to
        /// the list does not increment it.
        /// </summary>
        private static int _ExceptionCounter = 0;
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        internal void AddToExceptionList(string v, Exception ex, Action refreshContext)
        {
            addToExceptionList(v, ex, refreshContext);
        }

        /// <summary>
        /// This overload passes no callback, so reaching the sequential limit through it only
        /// resets the counter.
        /// </summary>
        internal void AddToExceptionList(string v, Exception e)
        {
            addToExceptionList(v, e);
        }

        internal void IncrExceptionCount()
        {
            _ExceptionCounter++;
        }
        internal void ResetExceptionCount()
        {
            _ExceptionCounter = 0;
        }

        internal void addToExceptionList(string source, Exception ex, Action refreshContext = null)
        {
            var exceptionHistory = new ExceptionHistoryItem
            {
                Date = DateTime.Now,
                Source = source,
                TypeName = ex.GetType().Name
            };

            _ExceptionHistory.Add(exceptionHistory);
            var tooLongAgo = new TimeSpan(0, 10, 0);
            var allowedTimeFrameExceptionCount = 10;
            var recent = DateTime.Now.Subtract(tooLongAgo);
            // For example, eleven entries within the last ten minutes exceed the limit of ten and
            // end the process; exactly ten do not.
            var recentExceptions = _ExceptionHistory.Where(h => h.Date > recent).ToList<ExceptionHistoryItem>();

            if (recentExceptions.Count > allowedTimeFrameExceptionCount)
            {
                var sb = new StringBuilder();
                foreach (var hist in recentExceptions)
                {
                    sb.AppendLine(hist.ToString());
                }
                log.Fatal("Overwhelmed! Encountered more than " + allowedTimeFrameExceptionCount.ToString() + " exceptions in the last " + tooLongAgo + Environment.NewLine + "Summary: " + Environment.NewLine + sb.ToString() + Environment.NewLine + "Shutting down the application: " + Environment.CommandLine);
                // Waits five seconds, shuts log4net down to flush its appenders, then exits with
                // code 1.
                System.Threading.Thread.Sleep(5000);
                log4net.LogManager.Shutdown();
                Environment.Exit(1);
            }

            var allowedSequentialExceptions = 2;

            // The check runs only when an exception is added: a counter of 3 resets it to 0 and
            // calls refreshContext if given, while 2 does nothing.
            if (_ExceptionCounter > allowedSequentialExceptions)
            {
                log.Error("Because of " + _ExceptionCounter + " sequential exceptions, we are resetting the DataContexts");
                _ExceptionCounter = 0;
                if (refreshContext != null)
                {
                    refreshContext();
                }
            }
        }
    }

    class ExceptionHistoryItem
    {
        internal string Source { get; set; }
        internal DateTime Date { get; set; }
        internal string TypeName { get; set; }

        public override string ToString()
        {
            // ToLongTimeString uses the current culture and omits the date.
            return Date.ToLongTimeString() + " " + Source + " " + TypeName;
        }
    }
}
