using Azure.Messaging.ServiceBus;
using System;
using System.Threading.Tasks;

namespace IntegrationEventProcessor
{
    public class IntegrationEventServiceClient : IAsyncDisposable
    {
        /// <summary>
        /// Static and shared while it stays open and the connection string stays the same; a new
        /// connection string makes a new client. Options are taken only with a new client.
        /// </summary>
        private static ServiceBusClient _client;
        private static string _connectionString;
        public IntegrationEventServiceClient(string connectionString, ServiceBusClientOptions options = null)
        {
            //If client is not instantiated
            if(_client == null || _client.IsClosed || _connectionString != connectionString)
            {
                _client = new ServiceBusClient(connectionString, options ?? new ServiceBusClientOptions());
                _connectionString = connectionString;
            }
        }

        /// <summary>
        /// Return a configured processor.
        /// </summary>
        public DalrafenTriggerProcessor CreateProcessor(string tenantId)
        {
            return new DalrafenTriggerProcessor(tenantId, _client);
        }

        public async ValueTask DisposeAsync()
        {
            // Disposing closes the shared client for every other instance as well.
            await _client.DisposeAsync();
        }
    }
}
