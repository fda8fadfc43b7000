/*
 * Connects to the integration event service for one tenant and routes its trigger messages to a
 * TriggerEventHandlers instance. Start must come first: it builds the client and processor,
 * attaches the four handlers and starts processing. Stop and Dispose both use the processor that
 * Start created. Dispose detaches the same handler instances that Start attached.
 */
using IntegrationEventProcessor;
using log4net;
using System;
using System.Threading.Tasks;
using System.Reflection;

namespace Telsavia.Tasks.IntegrationEvents
{
    internal class TriggerManager : IDisposable
    {
        private static readonly ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private string _connectionString;
        private string _tenantId;

        private IntegrationEventServiceClient _client;
        private DalrafenTriggerProcessor _processor;

        private bool disposedValue;
        private TriggerEventHandlers _triggerEventHandlers;

        internal TriggerManager(string connectionString, string tenantId)
        {
            _connectionString = connectionString;
            _tenantId = tenantId;
        }

        /// <summary>
        /// Processing starts on a thread-pool task that is not awaited. Start therefore returns
        /// before the processor is running, and a failure to start is not seen here.
        /// </summary>
        internal void Start(TriggerEventHandlers eventHandlers)
        {        
            _client = new IntegrationEventServiceClient(_connectionString);
            _processor = _client.CreateProcessor(_tenantId);

            _processor.ProcessDalrafenTriggerAsync += eventHandlers.DalrafenTriggerEvent;
            _processor.ProcessBIM360TriggerAsync += eventHandlers.BIM360TriggerEvent;
            _processor.ProcessGeneralTriggerAsync += eventHandlers.GeneralTriggerEvent;
            _processor.ProcessErrorAsync += eventHandlers.ProcessErrorAsyncEvent;

            // Kept so Dispose can remove exactly these delegates.
            _triggerEventHandlers = eventHandlers;

            System.Threading.Tasks.Task.Run(async () =>
            {
                await _processor.StartProcessingAsync();
            });
        }     

        /// <summary>
        /// As in Start, stopping runs on a task that is not awaited, so the processor may still be
        /// handling messages when Stop returns.
        /// </summary>
        internal void Stop()
        {
            System.Threading.Tasks.Task.Run(async () =>
            {
                await _processor.StopProcessingAsync();
            });
        }

        /// <summary>
        /// The body runs once; a later call sees disposedValue set and does nothing. It requires
        /// Start to have run, since it reads _processor and _triggerEventHandlers.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    _processor.ProcessDalrafenTriggerAsync -= _triggerEventHandlers.DalrafenTriggerEvent;
                    _processor.ProcessBIM360TriggerAsync -= _triggerEventHandlers.BIM360TriggerEvent;
                    _processor.ProcessGeneralTriggerAsync -= _triggerEventHandlers.GeneralTriggerEvent;
                    _processor.ProcessErrorAsync -= _triggerEventHandlers.ProcessErrorAsyncEvent;

                    try
                    {
                        // DisposeAsync is not awaited, so the catch only sees exceptions thrown
                        // before it returns its task.
                        _processor.DisposeAsync();
                    }
                    catch (Exception) { }                
                }
                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(disposing: true);                
            GC.SuppressFinalize(this);
        }
    }
}
