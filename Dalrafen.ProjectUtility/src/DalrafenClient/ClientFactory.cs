/*
 * Builds WCF SOAP clients for the central server's web services. Each factory method passes the
 * server name and secure flag both to buildUrl, which picks the endpoint address, and to
 * getBasicHttpBinding, which sets the matching transport security. One flag drives both, so an
 * https address is always paired with a Transport-secured binding and an http address with an
 * unsecured one. The two NetTcp binding builders set up unsecured TCP bindings, buffered or
 * streamed.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Xml;

namespace DalrafenClient
{
    internal class ClientFactory
    {
        /// <summary>
        /// Each value selects one address in buildUrl. Any value the switch does not handle falls
        /// through to the exception there.
        /// </summary>
        internal enum EndpointTypeEnum
        {
            RSAdmin,
            RSLocal,
            RSModel,
            DalrafenSecurity,
            DalrafenLogging,
            DalrafenAdmin,
            ChangeRequest,
            DalrafenTask,
            DalrafenHealth,
            VendorCER
        }

        /// <summary>
        /// The secure flag is given to both buildUrl and getBasicHttpBinding. This keeps the URL
        /// scheme and the binding's security mode in step, since WCF rejects an address whose
        /// scheme does not match the binding.
        /// </summary>
        internal static Dalrafen.ProjectUtility.SecurityService.SecuritySoapClient CreateSecurity(string server, bool secure)
        {
            EndpointAddress address = new EndpointAddress(buildUrl(EndpointTypeEnum.DalrafenSecurity, server, secure));
            return new Dalrafen.ProjectUtility.SecurityService.SecuritySoapClient((Binding)getBasicHttpBinding(secure), address);
        }

        internal static Dalrafen.ProjectUtility.AdminService.AdminServiceSoapClient CreateDalrafenAdmin(string server, bool secure)
        {
            EndpointAddress address = new EndpointAddress(buildUrl(EndpointTypeEnum.DalrafenAdmin, server, secure));
            return new Dalrafen.ProjectUtility.AdminService.AdminServiceSoapClient((Binding)getBasicHttpBinding(secure), address);
        }

        /// <summary>
        /// A null server throws NullReferenceException at Contains. A name with one colon, such as
        /// "host:8080", is read as host plus port and left as it is. With two or more colons, as in
        /// "fe80::1", it is read as an IPv6 literal and wrapped as "[fe80::1]" so it can sit in a
        /// URL.
        /// </summary>
        private static string buildUrl(EndpointTypeEnum endpoint, string server, bool secure)
        {
            string srv = server;
            if (server.Contains(":") && server.IndexOf(':') != server.LastIndexOf(':'))
            {
                //Assume IPv6
                srv = "[" + server + "]";
            }

            // The secure flag only affects the http(s) cases. The net.tcp cases and VendorCER
            // ignore it, and VendorCER also ignores the server.
            switch (endpoint)
            {
                case EndpointTypeEnum.RSModel:
                    return "net.tcp://" + srv + "/ModelService2016/ModelService.svc/tcpbuffer";
                case EndpointTypeEnum.RSAdmin:
                    return (secure ? "https://" : "http://") + srv + "/RevitServerAdminService2014/AdminService.svc";
                case EndpointTypeEnum.RSLocal:
                    return "net.tcp://" + srv + "/LocalService2016/LocalService.svc/LocalBuffering";
                case EndpointTypeEnum.DalrafenSecurity:
                    return (secure ? "https://" : "http://") + srv +"/CentralServerWebServices/Security.asmx";
                case EndpointTypeEnum.DalrafenLogging:
                    return (secure ? "https://" : "http://") + srv + "/CentralServerWebServices/Logging.asmx";
                case EndpointTypeEnum.DalrafenAdmin:
                    return (secure ? "https://" : "http://") + srv + "/CentralServerWebServices/AdminService.asmx";
                case EndpointTypeEnum.ChangeRequest:
                    return (secure ? "https://" : "http://") + srv + "/CentralServerWebServices/ChangeRequests.asmx";
                case EndpointTypeEnum.DalrafenTask:
                    return (secure ? "https://" : "http://") + srv + "/CentralServerWebServices/TaskService.asmx";
                case EndpointTypeEnum.DalrafenHealth:
                    return (secure ? "https://" : "http://") + srv + "/CentralServerWebServices/HealthServices.asmx";
                case EndpointTypeEnum.VendorCER:
                    return @"http://swservice.vendor.example/Software/CustomerErrorReporting.asmx";
                // Reached only for a value outside the named members, for example an integer cast
                // to EndpointTypeEnum.
                default:
                    throw new Exception("Unexpected Endpoint Type: " + endpoint.ToString());
            }
        }

        /// <summary>
        /// The timeout argument is in seconds and applies only to opening and closing. Send and
        /// receive use fixed limits of 5 and 10 minutes. 65536 * 100 is 6,553,600 bytes (6.25 MiB).
        /// With buffered transfer, WCF requires MaxBufferSize to equal MaxReceivedMessageSize, so
        /// the two values must be changed together.
        /// </summary>
        private static NetTcpBinding getNetTcpBufferedBinding(double timeout = 60)
        {
            return new NetTcpBinding()
            {
                Name = "tcpbuffer",
                Security =
            {
                Mode = SecurityMode.None
            },
                TransferMode = TransferMode.Buffered,
                OpenTimeout = TimeSpan.FromSeconds(timeout),
                CloseTimeout = TimeSpan.FromSeconds(timeout),
                SendTimeout = TimeSpan.FromMinutes(5),
                ReceiveTimeout = TimeSpan.FromMinutes(10),
                MaxBufferSize = 65536 * 100,
                MaxBufferPoolSize = (65536 * 100),
                MaxReceivedMessageSize = (65536 * 100),
                ReaderQuotas =
            {
                MaxArrayLength = 16384,
                MaxBytesPerRead = 4096,
                MaxDepth = 32,
                MaxNameTableCharCount = 16384,
                MaxStringContentLength = 8192
            }
            };
        }

        /// <summary>
        /// Identical to getNetTcpBufferedBinding except for Name and TransferMode.Streamed. With
        /// streamed transfer, MaxBufferSize bounds only the buffered headers, not the whole
        /// message.
        /// </summary>
        private static NetTcpBinding getNetTcpStreamedBinding(double timeout = 60)
        {
            return new NetTcpBinding()
            {
                Name = "netTcpStreamed",
                Security =
            {
                Mode = SecurityMode.None
            },
                TransferMode = TransferMode.Streamed,
                OpenTimeout = TimeSpan.FromSeconds(timeout),
                CloseTimeout = TimeSpan.FromSeconds(timeout),
                SendTimeout = TimeSpan.FromMinutes(5),
                ReceiveTimeout = TimeSpan.FromMinutes(10),
                MaxBufferSize = 65536 * 100,
                MaxBufferPoolSize = (65536 * 100),
                MaxReceivedMessageSize = (65536 * 100),
                ReaderQuotas =
            {
                MaxArrayLength = 16384,
                MaxBytesPerRead = 4096,
                MaxDepth = 32,
                MaxNameTableCharCount = 16384,
                MaxStringContentLength = 8192
            }
            };
        }

        /// <summary>
        /// Reader quotas are set to their maximum, yet MaxReceivedMessageSize still caps any reply
        /// at 65536 bytes. A larger response fails however the quotas are set. Under buffered
        /// transfer, MaxBufferSize must stay equal to it.
        /// </summary>
        private static BasicHttpBinding getBasicHttpBinding(bool secure)
        {
            BasicHttpBinding binding = new BasicHttpBinding()
            {
                CloseTimeout = TimeSpan.FromMinutes(3),
                OpenTimeout = TimeSpan.FromMinutes(3),
                ReceiveTimeout = TimeSpan.FromMinutes(10),
                SendTimeout = TimeSpan.FromMinutes(3),
                AllowCookies = false,
                BypassProxyOnLocal = false,
                HostNameComparisonMode = HostNameComparisonMode.StrongWildcard,
                MaxBufferSize = 65536,
                MaxBufferPoolSize = 524288,
                MaxReceivedMessageSize = 65536,
                MessageEncoding = WSMessageEncoding.Text,
                TextEncoding = System.Text.Encoding.UTF8,
                ReaderQuotas = XmlDictionaryReaderQuotas.Max,
                TransferMode = TransferMode.Buffered,
                UseDefaultWebProxy = true
            };

            if (secure)
            {
                binding.Security.Mode = BasicHttpSecurityMode.Transport;
                binding.Security.Transport.ClientCredentialType = HttpClientCredentialType.None;
            }
            else
            {
                binding.Security.Mode = BasicHttpSecurityMode.None;
            }

            return binding;
        }
    }
}
