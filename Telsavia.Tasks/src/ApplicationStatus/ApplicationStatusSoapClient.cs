/*
 * Defines wrapped SOAP message contracts for three operations and a WCF client that sends two of
 * them through its channel. Each request's parameters travel as body members in the listed Order,
 * and each response exposes one result field that the client unwraps. Callers supply the binding
 * and endpoint address through the constructor, so nothing is read from application configuration.
 */
namespace Telsavia.Tasks.ApplicationStatus {
    using System.ServiceModel;

    // Message contracts and client of the vendor's ApplicationStatus.asmx.
    [MessageContract(WrapperName="GetLatestAppVersion", WrapperNamespace="http://www.sytatra.net/webservices/20090601", IsWrapped=true)]
    internal class GetLatestAppVersionRequest {
        /// <summary>
        /// IsWrapped puts the body members inside one element named by WrapperName in the wrapper
        /// namespace.
        /// </summary>
        [MessageBodyMember(Namespace="http://www.sytatra.net/webservices/20090601", Order=0)] public string app;
    }

    [MessageContract(WrapperName="GetLatestAppVersionResponse", WrapperNamespace="http://www.sytatra.net/webservices/20090601", IsWrapped=true)]
    internal class GetLatestAppVersionResponse {
        [MessageBodyMember(Namespace="http://www.sytatra.net/webservices/20090601", Order=0)] public string GetLatestAppVersionResult;
    }

    [MessageContract(WrapperName="PostAnalytics", WrapperNamespace="http://www.sytatra.net/webservices/20090601", IsWrapped=true)]
    internal class PostAnalyticsRequest {
        /// <summary>
        /// Order fixes the element sequence on the wire as app, schemaVer, content, so renumbering
        /// changes the message the service receives.
        /// </summary>
        [MessageBodyMember(Namespace="http://www.sytatra.net/webservices/20090601", Order=0)] public string app;
        [MessageBodyMember(Namespace="http://www.sytatra.net/webservices/20090601", Order=1)] public string schemaVer;
        [MessageBodyMember(Namespace="http://www.sytatra.net/webservices/20090601", Order=2)] public string content;
    }

    /// <summary>
    /// Has no body members, so the reply carries nothing and PostAnalytics returns void.
    /// </summary>
    [MessageContract(WrapperName="PostAnalyticsResponse", WrapperNamespace="http://www.sytatra.net/webservices/20090601", IsWrapped=true)]
    internal class PostAnalyticsResponse {
    }

    /// <summary>
    /// With no body members the request is just the empty wrapper element.
    /// </summary>
    [MessageContract(WrapperName="GetExternalIP", WrapperNamespace="http://www.sytatra.net/webservices/20090601", IsWrapped=true)]
    internal class GetExternalIPRequest {
    }

    [MessageContract(WrapperName="GetExternalIPResponse", WrapperNamespace="http://www.sytatra.net/webservices/20090601", IsWrapped=true)]
    internal class GetExternalIPResponse {
        [MessageBodyMember(Namespace="http://www.sytatra.net/webservices/20090601", Order=0)] public string GetExternalIPResult;
    }

    internal class ApplicationStatusSoapClient : ClientBase<ApplicationStatusSoap> {
        public ApplicationStatusSoapClient(System.ServiceModel.Channels.Binding binding, EndpointAddress remoteAddress) : base(binding, remoteAddress) {
        }

        public void PostAnalytics(string app, string schemaVer, string content) {
            Channel.PostAnalytics(new PostAnalyticsRequest { app = app, schemaVer = schemaVer, content = content });
        }

        public string GetExternalIP() {
            // Returns only the result string, so callers never see the response wrapper.
            return Channel.GetExternalIP(new GetExternalIPRequest()).GetExternalIPResult;
        }
    }
}
