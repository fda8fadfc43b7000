/*
 * Declares the SOAP shapes of the server health service and a WCF client built on them. The data
 * classes are serialized under the ServerHealth XML namespace. Each request message carries a
 * DalrafenServiceHeader as a SOAP header, which DalrafenServiceHelper fills with the service user,
 * the hourly token and the machine name. The client sends only RefreshModelMeticsSummary: it wraps
 * the header in that request contract and passes it to the channel.
 */
namespace Telsavia.Tasks.HealthService {
    using System.ServiceModel;
    using System.Xml.Serialization;

    // Header, data types, message contracts and client of CentralServerWebServices' HealthServices.asmx.
    [XmlType(Namespace="http://www.Dalrafen.com/ServerHealth")]
    public class DalrafenServiceHeader {
        /// <summary>
        /// DalrafenServiceHelper sets UserName to MonitoringService, Token to SecurityHelper's
        /// token for the current hour and MachineName to Environment.MachineName.
        /// </summary>
        public string UserName { get; set; }
        public string Token { get; set; }
        public string MachineName { get; set; }
    }

    [XmlType(Namespace="http://www.Dalrafen.com/ServerHealth")]
    public class Diagnostic {
        public string Name { get; set; }
        public float Value { get; set; }
    }

    [XmlType(Namespace="http://www.Dalrafen.com/ServerHealth")]
    public class RevitWarning {
        public string Description { get; set; }
    }

    [XmlType(Namespace="http://www.Dalrafen.com/ServerHealth")]
    public class WebMetric {
        public string Name { get; set; }
        public float Value { get; set; }
    }

    /// <summary>
    /// Wrapped contract: the body becomes one RevitWarningEncountered element that holds warning
    /// and then addToEncountered, in Order sequence. The header travels outside the body.
    /// </summary>
    [MessageContract(WrapperName="RevitWarningEncountered", WrapperNamespace="http://www.Dalrafen.com/ServerHealth", IsWrapped=true)]
    public class RevitWarningEncounteredRequest {
        [MessageHeader(Namespace="http://www.Dalrafen.com/ServerHealth")] public DalrafenServiceHeader DalrafenServiceHeader;
        [MessageBodyMember(Namespace="http://www.Dalrafen.com/ServerHealth", Order=0)] public RevitWarning warning;
        [MessageBodyMember(Namespace="http://www.Dalrafen.com/ServerHealth", Order=1)] public int addToEncountered;
    }

    /// <summary>
    /// An empty wrapped response. The reply body is only the wrapper element, so the call returns
    /// no data.
    /// </summary>
    [MessageContract(WrapperName="RevitWarningEncounteredResponse", WrapperNamespace="http://www.Dalrafen.com/ServerHealth", IsWrapped=true)]
    public class RevitWarningEncounteredResponse {
    }

    [MessageContract(WrapperName="GetRevitWarnings", WrapperNamespace="http://www.Dalrafen.com/ServerHealth", IsWrapped=true)]
    public class GetRevitWarningsRequest {
        [MessageHeader(Namespace="http://www.Dalrafen.com/ServerHealth")] public DalrafenServiceHeader DalrafenServiceHeader;
    }

    [MessageContract(WrapperName="GetRevitWarningsResponse", WrapperNamespace="http://www.Dalrafen.com/ServerHealth", IsWrapped=true)]
    public class GetRevitWarningsResponse {
        /// <summary>
        /// The returned warnings arrive as one array element named GetRevitWarningsResult.
        /// </summary>
        [MessageBodyMember(Namespace="http://www.Dalrafen.com/ServerHealth", Order=0)] public RevitWarning[] GetRevitWarningsResult;
    }

    [MessageContract(WrapperName="RefreshModelMeticsSummary", WrapperNamespace="http://www.Dalrafen.com/ServerHealth", IsWrapped=true)]
    public class RefreshModelMeticsSummaryRequest {
        [MessageHeader(Namespace="http://www.Dalrafen.com/ServerHealth")] public DalrafenServiceHeader DalrafenServiceHeader;
    }

    [MessageContract(WrapperName="RefreshModelMeticsSummaryResponse", WrapperNamespace="http://www.Dalrafen.com/ServerHealth", IsWrapped=true)]
    public class RefreshModelMeticsSummaryResponse {
    }

    /// <summary>
    /// The binding and endpoint address come from the caller; the client holds no configuration of
    /// its own.
    /// </summary>
    internal class HealthServicesSoapClient : ClientBase<HealthServicesSoap> {
        public HealthServicesSoapClient(System.ServiceModel.Channels.Binding binding, EndpointAddress remoteAddress) : base(binding, remoteAddress) {
        }

        public void RefreshModelMeticsSummary(DalrafenServiceHeader header) {
            // The header object is passed through unchanged. The call blocks until the empty
            // response arrives, and a SOAP fault surfaces as an exception from the channel.
            Channel.RefreshModelMeticsSummary(new RefreshModelMeticsSummaryRequest { DalrafenServiceHeader = header });
        }
    }
}
