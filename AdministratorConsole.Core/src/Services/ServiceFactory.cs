/*
 * Builds WCF binding objects with fixed settings. The two public NetTcp builders differ only in
 * name and transfer mode. Both raise every size limit and reader quota to int.MaxValue, allow
 * three hours for open, send, close and reliable-session inactivity, give receive only 60 seconds,
 * and turn security off. Each call returns a new binding, so one caller's changes do not affect
 * another's.
 */
using System;
using System.Linq;
using System.Text;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace AdministratorConsole.Core.Services {
    public class ServiceFactory {
        /// <summary>
        /// Streamed mode passes message bodies as a stream rather than loading them whole into
        /// memory, which suits large payloads. The int.MaxValue limits keep such bodies from being
        /// rejected for size.
        /// </summary>
        public static NetTcpBinding getNetTcpStreamedBinding() {

            var binding = new NetTcpBinding {
                CloseTimeout = TimeSpan.FromHours(3),
                MaxBufferPoolSize = int.MaxValue,
                MaxBufferSize = int.MaxValue,
                MaxReceivedMessageSize = int.MaxValue,
                Name = "NetTCPStreaming",
                OpenTimeout = TimeSpan.FromHours(3),
                PortSharingEnabled = true,
                ReaderQuotas = {
                    MaxArrayLength = int.MaxValue,
                    MaxBytesPerRead = int.MaxValue,
                    MaxDepth = int.MaxValue,
                    MaxNameTableCharCount = int.MaxValue,
                    MaxStringContentLength = int.MaxValue,
                },
                ReceiveTimeout = TimeSpan.FromSeconds(60),
                ReliableSession = {
                    InactivityTimeout = TimeSpan.FromHours(3),
                },
                Security = {
                    Mode = SecurityMode.None
                },
                SendTimeout = TimeSpan.FromHours(3),
                TransferMode = TransferMode.Streamed,
            };
            return binding;
        }

        /// <summary>
        /// Same settings as the streamed builder except for the name and buffered transfer.
        /// 2147483647 equals int.MaxValue, so the received-size limit matches as well. Buffered
        /// mode holds each whole message in memory, so a large message costs that much memory.
        /// </summary>
        public static NetTcpBinding getNetTcpBufferedBinding() {

            var binding = new NetTcpBinding {
                CloseTimeout = TimeSpan.FromHours(3),
                MaxBufferPoolSize = int.MaxValue,
                MaxBufferSize = int.MaxValue,
                MaxReceivedMessageSize = 2147483647,
                Name = "NetTCPBuffered",
                OpenTimeout = TimeSpan.FromHours(3),
                PortSharingEnabled = true,
                ReaderQuotas = {
                    MaxArrayLength = int.MaxValue,
                    MaxBytesPerRead = int.MaxValue,
                    MaxDepth = int.MaxValue,
                    MaxNameTableCharCount = int.MaxValue,
                    MaxStringContentLength = int.MaxValue,
                },
                ReceiveTimeout = TimeSpan.FromSeconds(60),
                ReliableSession = {
                    InactivityTimeout = TimeSpan.FromHours(3),
                },
                Security = {
                    Mode = SecurityMode.None
                },
                SendTimeout = TimeSpan.FromHours(3),
                TransferMode = TransferMode.Buffered,
            };
            return binding;
        }

        /// <summary>
        /// Text-encoded UTF-8 messages over HTTP with minute-scale timeouts and smaller caps than
        /// the TCP bindings. 65536 * 100 gives 6,553,600 bytes for both the buffer and the largest
        /// message, and 512 * 1024 gives a 524,288-byte buffer pool. Reader quotas still take the
        /// XmlDictionaryReaderQuotas.Max values.
        /// </summary>
        private static BasicHttpBinding getBasicHttpBinding() {

            var binding = new BasicHttpBinding() {
                CloseTimeout = TimeSpan.FromMinutes(3),
                OpenTimeout = TimeSpan.FromMinutes(3),
                ReceiveTimeout = TimeSpan.FromMinutes(10),
                SendTimeout = TimeSpan.FromMinutes(3),
                AllowCookies = false,
                BypassProxyOnLocal = false,
                HostNameComparisonMode = HostNameComparisonMode.StrongWildcard,
                MaxBufferSize = 65536 * 100,
                MaxBufferPoolSize = 512 * 1024,
                MaxReceivedMessageSize = 65536 * 100,
                ReaderQuotas = System.Xml.XmlDictionaryReaderQuotas.Max,
                MessageEncoding = System.ServiceModel.WSMessageEncoding.Text,
                TextEncoding = System.Text.Encoding.UTF8,
                TransferMode = TransferMode.Buffered,
                UseDefaultWebProxy = true,
                Security = new BasicHttpSecurity() {
                    Mode = BasicHttpSecurityMode.None
                }
            };

            return binding;
        }
    }
}
