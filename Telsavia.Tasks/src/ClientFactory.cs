/*
 * Creates SOAP clients for one fixed ApplicationStatus service address, using a binding that is
 * built in code.
 */
using Telsavia.Tasks.ApplicationStatus;
using System;
using System.Net.Security;
using System.ServiceModel;

namespace Telsavia.Tasks
{
    internal static class ClientFactory
    {
        private static readonly string _url = "http://swservice.vendor.example/software/ApplicationStatus.asmx";

        /// <summary>
        /// Each call returns a new client with a new binding; the caller owns the client and must
        /// close it.
        /// </summary>
        internal static ApplicationStatusSoapClient GetAppStatusClient()
        {
            var endPoint = new EndpointAddress(_url);
            return new ApplicationStatusSoapClient(getBasicHttpBinding(), endPoint);
        }

        /// <summary>
        /// Uses plain HTTP with no security, matching the http address. Message and buffer sizes
        /// are unbounded, but the 16384 reader quotas cap array length, bytes per read and name
        /// table size.
        /// </summary>
        private static BasicHttpBinding getBasicHttpBinding()
        {
            // take from bindDefaultConfig...
            BasicHttpBinding binding = new BasicHttpBinding();
            binding.CloseTimeout = TimeSpan.FromMinutes(3.0);
            binding.OpenTimeout = TimeSpan.FromMinutes(3.0);
            binding.ReceiveTimeout = TimeSpan.FromMinutes(10.0);
            binding.SendTimeout = TimeSpan.FromMinutes(3.0);
            binding.AllowCookies = false;
            binding.BypassProxyOnLocal = false;
            binding.HostNameComparisonMode = HostNameComparisonMode.StrongWildcard;
            binding.MaxBufferSize = int.MaxValue;
            // The buffer pool is limited to 524288 bytes even though single messages may be far
            // larger.
            binding.MaxBufferPoolSize = 524288;
            binding.MaxReceivedMessageSize = int.MaxValue;
            binding.MessageEncoding = WSMessageEncoding.Text;
            binding.TextEncoding = System.Text.Encoding.UTF8;
            binding.TransferMode = TransferMode.Buffered;
            binding.UseDefaultWebProxy = true;
            binding.ReaderQuotas.MaxDepth = 32;
            // Single string values in a message may be up to 5242880 characters.
            binding.ReaderQuotas.MaxStringContentLength = 5242880;
            binding.Security.Mode = BasicHttpSecurityMode.None;

            //hard code these
            binding.ReaderQuotas.MaxArrayLength = 16384; //bindDefaultConfig!!
            binding.ReaderQuotas.MaxBytesPerRead = 16384;
            binding.ReaderQuotas.MaxNameTableCharCount = 16384;
            return binding;
        }
    }
}
