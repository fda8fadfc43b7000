using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Security;
using System.Xml;
using DalrafenADSynch.AdminService;
using DalrafenADSynch.GroupService;
using DalrafenADSynch.SecurityService;

namespace DalrafenADSynch {
    /// <summary>
    /// Creates service proxy objects
    /// </summary>
    internal static class ServiceFactory {
        internal static SecuritySoapClient GetSecurity(string server, bool secure) {
            // The caches are plain dictionaries with no locking, so calls are expected from one
            // thread.
            if ( _SecurityCache == null ) { _SecurityCache = new Dictionary<string, SecuritySoapClient>(); }
            // Example: server "srv" with secure true gives the key "srvTrue", so there is one
            // client per server and protocol.
            var key = server + secure.ToString();
            if ( hasUsableClient(_SecurityCache, key) ) {
                // The same client is returned on every call while it is usable; a closed or
                // faulted client is dropped and replaced.
                return _SecurityCache[key];
            }

            var endpointURL = buildUrl(EndpointTypeEnum.DalrafenSecurity, server, secure);
            var endpointAddress = new EndpointAddress(endpointURL);

            var client = new SecuritySoapClient(getBasicHttpBinding(secure), endpointAddress);
            _SecurityCache.Add(key, client);
            return client;
        }
        internal static AdminServiceSoapClient GetAdmin(string server, bool secure) {
            if ( _AdminCache == null ) { _AdminCache = new Dictionary<string, AdminServiceSoapClient>(); }
            var key = server + secure.ToString();
            if ( hasUsableClient(_AdminCache, key) ) {
                return _AdminCache[key];
            }

            var endpointURL = buildUrl(EndpointTypeEnum.DalrafenAdmin, server, secure);
            var endpointAddress = new EndpointAddress(endpointURL);

            var client = new AdminServiceSoapClient(getBasicHttpBinding(secure), endpointAddress);
            _AdminCache.Add(key, client);
            return client;
        }
        internal static GroupsSoapClient GetGroups(string server, bool secure) {
            if ( _GroupCache == null ) { _GroupCache = new Dictionary<string, GroupsSoapClient>(); }
            var key = server + secure.ToString();
            if ( hasUsableClient(_GroupCache, key) ) {
                return _GroupCache[key];
            }

            var endpointURL = buildUrl(EndpointTypeEnum.DalrafenGroup, server, secure);
            var endpointAddress = new EndpointAddress(endpointURL);

            var client = new GroupsSoapClient(getBasicHttpBinding(secure), endpointAddress);
            _GroupCache.Add(key, client);
            return client;
        }

        /// <summary>
        /// Whether the cache holds a usable client for the key. A faulted, closed or closing client
        /// is aborted and dropped, so that a new one is made.
        /// </summary>
        private static bool hasUsableClient<T>(Dictionary<string, T> cache, string key) where T : ICommunicationObject {
            if ( !cache.ContainsKey(key) ) { return false; }
            var cached = cache[key];
            if ( cached.State != CommunicationState.Faulted && cached.State != CommunicationState.Closed && cached.State != CommunicationState.Closing ) {
                return true;
            }
            cached.Abort();
            cache.Remove(key);
            return false;
        }

        private static string buildUrl(EndpointTypeEnum endpoint, string server, bool secure) {
            var hostAddress = server;
            // More than one colon triggers bracketing, so a value in host:port form is left as it is.
            if ( server.Contains(":") && server.IndexOf(':') != server.LastIndexOf(':') ) {
                // this is an IPV6 address, and should be formed like so: http://[fe80::217:a4ff:fe67:663b%4]/myservice.asmx
                hostAddress = "[" + server + "]"; // need to break this up -- we could get the interface, but we don't know how, so we'll just break here -- since this URL is only used to create the proxies -- it should be enough.
            }
            var http = "http://";
            if ( secure ) http = "https://"; // switch the protocol for secure communications
            
            // Each endpoint maps to a fixed .asmx path under CentralServerWebServices. An enum
            // value with no case throws.
            switch ( endpoint ) {
                case EndpointTypeEnum.DalrafenAdmin: {
                    return http + hostAddress + "/CentralServerWebServices/AdminService.asmx";
                }
                case EndpointTypeEnum.DalrafenSecurity: {
                    return http + hostAddress + "/CentralServerWebServices/Security.asmx";
                }
                case EndpointTypeEnum.DalrafenGroup: {
                    return http + hostAddress + "/CentralServerWebServices/GroupServices.asmx";
                }
                default: {
                    throw new Exception("Unexpected Endpoint Type: " + endpoint.ToString());
                }
            }
        }
        /// <summary>
        /// Gets streaming interface (NetTcpBinding) -- required for large file manipulation
        /// </summary>
        private static NetTcpBinding getNetTcpStreamedBinding() {
            // Streamed transfer with security off. All timeouts are three hours except receive,
            // which is 60 seconds.
            return new NetTcpBinding() {
                CloseTimeout = TimeSpan.FromHours(3),
                MaxBufferPoolSize = int.MaxValue,
                MaxBufferSize = int.MaxValue,
                MaxReceivedMessageSize = int.MaxValue,
                Name = "NetTCPStreaming",
                OpenTimeout = TimeSpan.FromHours(3),
                PortSharingEnabled = true,
                ReaderQuotas = {
                    MaxArrayLength = Int32.MaxValue,
                    MaxBytesPerRead = Int32.MaxValue,
                    MaxDepth = Int32.MaxValue,
                    MaxNameTableCharCount = Int32.MaxValue,
                    MaxStringContentLength = Int32.MaxValue
                },
                ReceiveTimeout = TimeSpan.FromSeconds(60),
                ReliableSession = {
                    InactivityTimeout = TimeSpan.FromHours(3),
                },
                Security = {
                    Mode = SecurityMode.None,
                },
                SendTimeout = TimeSpan.FromHours(3),
                TransferMode = TransferMode.Streamed,
            };
        }
        /// <summary>
        /// Gets buffered interface (NetTcpBinding) -- required for large file manipulation
        /// </summary>
        private static NetTcpBinding getNetTcpBufferedBinding() {
            return new NetTcpBinding() {
                CloseTimeout = TimeSpan.FromHours(3),
                MaxBufferPoolSize = int.MaxValue,
                MaxBufferSize = int.MaxValue,
                MaxReceivedMessageSize = int.MaxValue,
                Name = "NetTCPBuffered",
                OpenTimeout = TimeSpan.FromHours(3),
                PortSharingEnabled = true,
                ReaderQuotas = {
                    MaxArrayLength = Int32.MaxValue,
                    MaxBytesPerRead = Int32.MaxValue,
                    MaxDepth = Int32.MaxValue,
                    MaxNameTableCharCount = Int32.MaxValue,
                    MaxStringContentLength = Int32.MaxValue
                },
                ReceiveTimeout = TimeSpan.FromSeconds(60),
                ReliableSession = {
                    InactivityTimeout = TimeSpan.FromHours(3),
                },
                Security = {
                    Mode = SecurityMode.None,
                },
                SendTimeout = TimeSpan.FromHours(3),
                TransferMode = TransferMode.Buffered,
            };
        }

        /// <summary>
        /// Builds a BasicHttpBinding for the web service proxies
        /// </summary>
        /// <param name="secure">Determines if the connection is secure (true) or not (false)</param>
        private static BasicHttpBinding getBasicHttpBinding(bool secure) {
            BasicHttpBinding binding = new BasicHttpBinding() {
                CloseTimeout = TimeSpan.FromMinutes(3),
                OpenTimeout = TimeSpan.FromMinutes(3),
                ReceiveTimeout = TimeSpan.FromMinutes(10),
                SendTimeout = TimeSpan.FromMinutes(3),
                AllowCookies = false,
                BypassProxyOnLocal = false,
                HostNameComparisonMode = HostNameComparisonMode.StrongWildcard,
                MaxBufferSize = (9600 * 1024) * 2, // large file transfers require streaming, or a huge MaxBufferSize
                MaxBufferPoolSize = 512 * 1024,
                MaxReceivedMessageSize = (9600 * 1024) * 2, // large file transfers require streaming, or a huge MaxReceivedMessageSize
                ReaderQuotas = System.Xml.XmlDictionaryReaderQuotas.Max,
                MessageEncoding = WSMessageEncoding.Text,
                TextEncoding = System.Text.Encoding.UTF8,
                TransferMode = TransferMode.Buffered,
                UseDefaultWebProxy = true,
            };
            if ( secure ) {
                // HTTPS transport with no client credential at the HTTP level.
                binding.Security.Mode = BasicHttpSecurityMode.Transport;
                binding.Security.Transport.ClientCredentialType = HttpClientCredentialType.None;
            } else
                binding.Security.Mode = BasicHttpSecurityMode.None;

            return binding;
        }
        private static Dictionary<string, SecuritySoapClient> _SecurityCache;
        private static Dictionary<string, AdminServiceSoapClient> _AdminCache;
        private static Dictionary<string, GroupsSoapClient> _GroupCache;

        /// <summary>
        /// Values choose the .asmx path in buildUrl.
        /// </summary>
        private enum EndpointTypeEnum : int {
            DalrafenSecurity = 0,
            DalrafenAdmin = 1,
            DalrafenGroup = 2
        }
    }
}
