using System.Collections.Generic;
using System.Configuration;
using System.ServiceModel;
using System.Xml.Serialization;

namespace AdministratorConsole.Core.Services.CERService
{
    // Client of the vendor's Customer Error Reporting ASMX service (CustomerErrorReporting.asmx),
    // in the shape SvcUtil gives it; the service itself is the vendor's and is not part of this suite.

    [XmlType(Namespace = "http://vendor.example/CustomerErrorReporting")]
    public enum FeedbackTypeEnum
    {
        /// <summary>
        /// XmlSerializer sends member names as written, so renaming a member changes the value on
        /// the wire.
        /// </summary>
        Issue,
        FeatureSuggestion,
        GeneralComment
    }

    public class ArrayOfString : List<string>
    {
    }

    [ServiceContract(Namespace = "http://vendor.example/CustomerErrorReporting", ConfigurationName = "CERService.CustomerErrorReportingSoap")]
    [XmlSerializerFormat]
    public interface CustomerErrorReportingSoap
    {
        /// <summary>
        /// The Action must equal the SOAPAction the service expects, or the call is rejected.
        /// </summary>
        [OperationContract(Action = "http://vendor.example/CustomerErrorReporting/SendFeedback")]
        void SendFeedback(string product, string version, string feedbackFrom, string senderName, FeedbackTypeEnum feedbackType, string feedback);
    }

    public class CustomerErrorReportingSoapClient : ClientBase<CustomerErrorReportingSoap>, CustomerErrorReportingSoap
    {
        public CustomerErrorReportingSoapClient(System.ServiceModel.Channels.Binding binding, EndpointAddress remoteAddress)
            : base(binding, remoteAddress)
        {
        }

        public void SendFeedback(string product, string version, string feedbackFrom, string senderName, FeedbackTypeEnum feedbackType, string feedback)
        {
            Channel.SendFeedback(product, version, feedbackFrom, senderName, feedbackType, feedback);
        }
    }
}

namespace AdministratorConsole.Core.Services
{
    internal static class ClientFactory
    {
        /// <summary>The CER service address: appSetting "CERServiceUrl", else the vendor's.</summary>
        private static string Url => ConfigurationManager.AppSettings["CERServiceUrl"] ?? "http://swservice.vendor.example/software/CustomerErrorReporting.asmx";

        internal static CERService.CustomerErrorReportingSoapClient CreateCERService()
        {
            // Both limits are raised to int.MaxValue from the WCF default of 65536 bytes, so large
            // responses are not refused.
            var binding = new BasicHttpBinding { MaxReceivedMessageSize = int.MaxValue, MaxBufferSize = int.MaxValue };
            // Each call creates a new client, and the caller owns it and must close or abort it.
            return new CERService.CustomerErrorReportingSoapClient(binding, new EndpointAddress(Url));
        }
    }
}
