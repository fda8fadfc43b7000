/*
 * Creates WCF SOAP clients for a server's security, task and health web services and keeps one per
 * server in static caches. Each Get method creates its dictionary on first use and returns the
 * cached client while hasUsableClient accepts it. Otherwise it builds the URL with buildUrl, pairs
 * it with getBasicHttpBinding using the same useSSL flag, and caches the new client. Because the
 * cache key is the server string alone, useSSL only takes effect when a client is created.
 * GetSimpleToken makes a keyed hash of a seed and the current UTC hour.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Xml;
using Telsavia.Tasks.HealthService;
using Telsavia.Tasks.SecurityService;
using Telsavia.Tasks.TaskService;
using Dalrafen.Tasks.Helpers;

namespace Dalrafen
{
	internal static class ServiceFactory
	{
		/// <summary>
		/// buildUrl maps each value except DalrafenHosts to an .asmx path, and DalrafenHosts
		/// reaches its default case and throws.
		/// </summary>
		public enum EndpointTypeEnum
		{
			DalrafenSecurity,
			DalrafenAdmin,
			DalrafenProjects,
			DalrafenHosts,
			DalrafenGroups,
			DalrafenTasks,
			DalrafenHealth,
		}

		internal static string serverSettingName = "Server Public Name";
		internal static string serverSettingUseSSL = "Use SSL";

		/// <summary>
		/// Keyed by the server string exactly as passed, so "Host" and "host" get separate clients.
		/// </summary>
		static Dictionary<string, SecuritySoapClient> _SecurityCache;
		static Dictionary<string, TaskServiceSoapClient> _TaskCache;
		static Dictionary<string, HealthServicesSoapClient> _HealthServicesCache;
		internal static SecuritySoapClient GetSecurity(string server,
													   bool useSSL)
		{
			if (_SecurityCache == null)
			{
				_SecurityCache = new Dictionary<string, SecuritySoapClient>();
			}
			// A reused client keeps the scheme it was built with, whatever useSSL this call
			// passes.
			if (hasUsableClient(_SecurityCache, server))
			{
				return _SecurityCache[server];
			}

			EndpointAddress endpointAddress = new EndpointAddress(buildUrl(EndpointTypeEnum.DalrafenSecurity, server, useSSL));
			
			SecuritySoapClient securityClient = new SecuritySoapClient(getBasicHttpBinding(useSSL),
													 endpointAddress);
			// hasUsableClient has already removed any stale entry for this server, so Add does not
			// meet a duplicate key here.
			_SecurityCache.Add(server, securityClient);
			return securityClient;
		}
		internal static TaskServiceSoapClient GetTasks(string server,
													   bool useSSL)
		{
			if (_TaskCache == null)
			{
				_TaskCache = new Dictionary<string, TaskServiceSoapClient>();
			}
			if (hasUsableClient(_TaskCache, server))
			{
				return _TaskCache[server];
			}
			EndpointAddress endpointAddress = new EndpointAddress(buildUrl(EndpointTypeEnum.DalrafenTasks, server, useSSL));
			
			TaskServiceSoapClient taskClient = new TaskServiceSoapClient(getBasicHttpBinding(useSSL),
													 endpointAddress);
			_TaskCache.Add(server, taskClient);
			return taskClient;
		}

		internal static HealthServicesSoapClient GetHealthServices(string server,
														bool useSSL)
		{
			if (_HealthServicesCache == null)
			{
				_HealthServicesCache = new Dictionary<string, HealthServicesSoapClient>();
			}
			if (hasUsableClient(_HealthServicesCache, server))
			{
				return _HealthServicesCache[server];
			}
			EndpointAddress endpointAddress = new EndpointAddress(buildUrl(EndpointTypeEnum.DalrafenHealth, server, useSSL));

			HealthServicesSoapClient hsClient = new HealthServicesSoapClient(getBasicHttpBinding(useSSL), endpointAddress);
			_HealthServicesCache.Add(server, hsClient);
			return hsClient;
		}


		/// <summary>
		/// Hashes the seed joined to the UTC time formatted as ddMMyyyyhh. Since hh is the 12-hour
		/// clock, 01:xx and 13:xx on the same day produce the same input, so the token changes
		/// every hour and repeats across the two halves of a day.
		/// </summary>
		internal static string GetSimpleToken()
		{

				var token = "TOKEN_SEED_PLACEHOLDER";
				// Local time converted with ToUniversalTime gives the same instant as
				// DateTime.UtcNow.
				DateTime dateTime = DateTime.Now;
				dateTime = dateTime.ToUniversalTime();
				return EncryptionHelper.HashToReadable(token + dateTime.ToString("ddMMyyyyhh"), "TOKEN_KEY_PLACEHOLDER");
		}

		/// <summary>
		/// Whether the cache holds a usable client for the server. A faulted, closed or closing
		/// client is aborted and dropped, so that a new one is made.
		/// </summary>
		private static bool hasUsableClient<T>(Dictionary<string, T> cache, string server) where T : ICommunicationObject
		{
			if (!cache.ContainsKey(server))
			{
				return false;
			}
			var cached = cache[server];
			if (cached.State != CommunicationState.Faulted && cached.State != CommunicationState.Closed && cached.State != CommunicationState.Closing)
			{
				return true;
			}
			// Abort is used rather than Close because Close on a faulted channel throws, while
			// Abort tears it down in any state.
			cached.Abort();
			cache.Remove(server);
			return false;
		}

		/// <summary>
		/// Returns scheme + host + service path. A server string with two or more colons is treated
		/// as an IPv6 literal and bracketed, so "fe80::1" becomes "[fe80::1]", while "host:8080"
		/// has a single colon and is left alone.
		/// </summary>
		private static string buildUrl(EndpointTypeEnum endpoint,
									   string server,
									   bool useSSL)
		{
			string tempServer = server;
			if (server.Contains(":") && server.IndexOf(':') != server.LastIndexOf(':'))
			{
				tempServer = "[" + server + "]";
			}

			string urlFormat = useSSL ? "https://" + tempServer : "http://" + tempServer;
			switch (endpoint)
			{
				case EndpointTypeEnum.DalrafenAdmin:
					urlFormat += "/CentralServerWebServices/AdminService.asmx";
					break;
				case EndpointTypeEnum.DalrafenSecurity:
					urlFormat += "/CentralServerWebServices/Security.asmx";
					break;
				case EndpointTypeEnum.DalrafenProjects:
					urlFormat += "/CentralServerWebServices/ProjectServices.asmx";
					break;
				case EndpointTypeEnum.DalrafenGroups:
					urlFormat += "/CentralServerWebServices/GroupServices.asmx";
					break;
				case EndpointTypeEnum.DalrafenTasks:
					urlFormat += "/CentralServerWebServices/TaskService.asmx";
					break;
				case EndpointTypeEnum.DalrafenHealth:
					urlFormat += "/CentralServerWebServices/HealthServices.asmx";
					break;
				default:
					throw new Exception("Unexpected Endpoint Type: " + endpoint.ToString());
			}

			return urlFormat;
		}

		/// <summary>
		/// TCP binding with every size and reader quota at int.MaxValue, three-hour open, close,
		/// send and session-inactivity timeouts, a 60-second receive timeout, no security and
		/// streamed transfer.
		/// </summary>
		private static NetTcpBinding getNetTcpStreamedBinding()
		{
			return new NetTcpBinding()
			{
				CloseTimeout = TimeSpan.FromHours(3),
				MaxBufferPoolSize = System.Int64.Parse("2147483647"),
				MaxBufferSize = int.Parse("2147483647"),
				MaxReceivedMessageSize = System.Int64.Parse("2147483647"),
				Name = "NetTCPStreaming",
				OpenTimeout = TimeSpan.FromHours(3),
				PortSharingEnabled = true,
				ReaderQuotas = new XmlDictionaryReaderQuotas()
				{
					MaxArrayLength = int.Parse("2147483647"),
					MaxBytesPerRead = int.Parse("2147483647"),
					MaxDepth = int.Parse("2147483647"),
					MaxNameTableCharCount = int.Parse("2147483647"),
					MaxStringContentLength = int.Parse("2147483647")
				},
				ReceiveTimeout = TimeSpan.FromSeconds(60),
				ReliableSession = new OptionalReliableSession()
				{
					InactivityTimeout = TimeSpan.FromHours(3)
				},
				Security = new NetTcpSecurity()
				{
					Mode = SecurityMode.None
				},
				SendTimeout = TimeSpan.FromHours(3),
				TransferMode = System.ServiceModel.TransferMode.Streamed
			};
		}
		/// <summary>
		/// Identical to the streamed binding except for its name and buffered transfer mode.
		/// </summary>
		private static NetTcpBinding getNetTcpBufferedBinding()
		{
			return new NetTcpBinding()
			{
				CloseTimeout = TimeSpan.FromHours(3),
				MaxBufferPoolSize = System.Int64.Parse("2147483647"),
				MaxBufferSize = int.Parse("2147483647"),
				MaxReceivedMessageSize = System.Int64.Parse("2147483647"),
				Name = "NetTCPBuffered",
				OpenTimeout = TimeSpan.FromHours(3),
				PortSharingEnabled = true,
				ReaderQuotas = new XmlDictionaryReaderQuotas()
				{
					MaxArrayLength = int.Parse("2147483647"),
					MaxBytesPerRead = int.Parse("2147483647"),
					MaxDepth = int.Parse("2147483647"),
					MaxNameTableCharCount = int.Parse("2147483647"),
					MaxStringContentLength = int.Parse("2147483647")
				},
				ReceiveTimeout = TimeSpan.FromSeconds(60),
				ReliableSession = new OptionalReliableSession()
				{
					InactivityTimeout = TimeSpan.FromHours(3)
				},
				Security = new NetTcpSecurity()
				{
					Mode = SecurityMode.None
				},
				SendTimeout = TimeSpan.FromHours(3),
				TransferMode = System.ServiceModel.TransferMode.Buffered
			};
		}
		/// <summary>
		/// Text/UTF-8, buffered SOAP over HTTP, with int.MaxValue buffer and message sizes and
		/// maximum reader quotas, through the default proxy.
		/// </summary>
		private static BasicHttpBinding getBasicHttpBinding(bool secure)
		{
			BasicHttpBinding basicHttpBinding = new BasicHttpBinding()
			{
				CloseTimeout = TimeSpan.FromMinutes(3),
				OpenTimeout = TimeSpan.FromMinutes(3),
				ReceiveTimeout = TimeSpan.FromMinutes(10),
				SendTimeout = TimeSpan.FromMinutes(3),
				AllowCookies = false,
				BypassProxyOnLocal = false,
				HostNameComparisonMode = HostNameComparisonMode.StrongWildcard,
				MaxBufferSize = 2147483647,
				MaxBufferPoolSize = 524288,
				MaxReceivedMessageSize = 2147483647,
				MessageEncoding = System.ServiceModel.WSMessageEncoding.Text,
				TextEncoding = System.Text.UTF8Encoding.UTF8,
				ReaderQuotas = System.Xml.XmlDictionaryReaderQuotas.Max,
				TransferMode = System.ServiceModel.TransferMode.Buffered,
				UseDefaultWebProxy = true
			};
			// The security mode has to match the scheme buildUrl chose from the same flag:
			// Transport pairs with https, and None pairs with http.
			if (secure)
			{
				basicHttpBinding.Security.Mode = BasicHttpSecurityMode.Transport;
				basicHttpBinding.Security.Transport.ClientCredentialType = HttpClientCredentialType.None;
			}
			else
			{
				basicHttpBinding.Security.Mode = BasicHttpSecurityMode.None;
			}
			return basicHttpBinding;
		}
	}
}
