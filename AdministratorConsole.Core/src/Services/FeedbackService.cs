/*
 * Forwards a user's feedback to a remote customer error reporting SOAP service, mapping a
 * free-text type word to the service's feedback enum. Any failure is logged and swallowed, so the
 * caller gets no signal that sending failed.
 */
using log4net;
using System;
using System.Reflection;

namespace AdministratorConsole.Core.Services
{
    public class FeedbackService
    {
        #region Private Static
        private static readonly ILog _Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        #endregion

        #region Public Static
        /// <summary>
        /// Static and stateless: each call gets its own client from ClientFactory, so no setup or
        /// call order is needed.
        /// </summary>
        public static void SendFeedback(string dalrafenVersion, string feedbackFrom, string type, string SenderName, string feedback)
        {
            FeedbackService._Log.Info("Sending Diagnostic Info to VelbeDor...");
            try
            {
                CERService.CustomerErrorReportingSoapClient reportingSoapClient = ClientFactory.CreateCERService();
                CERService.ArrayOfString errors = new CERService.ArrayOfString();
                CERService.ArrayOfString causes = new CERService.ArrayOfString();
                errors.AddRange(new string[0]);
                causes.AddRange(new string[0]);
                // Matching ignores case and surrounding spaces, so " Issue " maps to Issue and
                // "REQUEST" to FeatureSuggestion; any other word stays GeneralComment. A null type
                // throws here and is only logged.
                CERService.FeedbackTypeEnum feedbackType = CERService.FeedbackTypeEnum.GeneralComment;
                if (type.Trim().ToLower() == "issue")
                    feedbackType = CERService.FeedbackTypeEnum.Issue;
                if (type.Trim().ToLower() == "request")
                    feedbackType = CERService.FeedbackTypeEnum.FeatureSuggestion;
                if (type.Trim().ToLower() == "comment")
                    feedbackType = CERService.FeedbackTypeEnum.GeneralComment;
                reportingSoapClient.SendFeedback("Dalrafen Central Administrator", dalrafenVersion, feedbackFrom, SenderName, feedbackType, feedback);
            }
            catch (Exception ex)
            {
                // Exceptions from client creation or the send end here and are not rethrown.
                FeedbackService._Log.Error("SendFeedback(" + dalrafenVersion + ", " + feedbackFrom + ", " + SenderName + ", " + feedback + "): Error sending feedback", ex);
            }
        }
        #endregion
    }
}
