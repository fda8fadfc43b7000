using Azure.Messaging.ServiceBus;
using System;
using System.Threading.Tasks;

namespace IntegrationEventProcessor
{
    public class IntegrationEventServiceClient : IAsyncDisposable
    {
        /// <summary>
        /// Static and shared: the first connection string wins while the client stays open. Later
        /// connection strings and options are ignored.
        /// </summary>
        private static ServiceBusClient _client;
        public IntegrationEventServiceClient(string connectionString, ServiceBusClientOptions options = null)
        {
            //If client is not instantiated
            if(_client == null || _client.IsClosed)
            {
                _client = new ServiceBusClient(connectionString, options ?? new ServiceBusClientOptions());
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
