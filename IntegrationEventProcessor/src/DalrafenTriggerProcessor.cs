/*
 * Wraps a Service Bus processor that reads the "trigger" topic through one tenant's subscription
 * and turns each message into typed C# events. A body is read as JSON into TriggerMessageContract,
 * and its Type decides whether it is read again as a general or Forge contract for the matching
 * event. The base event then runs, and the message is completed. Processor errors are passed to
 * ProcessErrorAsync. Callers attach handlers and then call StartProcessingAsync; DisposeAsync
 * detaches the handlers and disposes the processor.
 */
using Azure.Messaging.ServiceBus;
using IntegrationEventContracts;
using System;
using System.Text.Json;
using System.Threading.Tasks;

namespace IntegrationEventProcessor
{
    public class DalrafenTriggerProcessor : IAsyncDisposable
    {
        private string _tenantId;
        /// <summary>
        /// Each instance owns its own processor, created for its own tenant.
        /// </summary>
        private ServiceBusProcessor _serviceBusProcessor;

        public bool IsProccessing => _serviceBusProcessor.IsProcessing;
        public bool IsClosed => _serviceBusProcessor.IsClosed;

        internal DalrafenTriggerProcessor(string tenantId, ServiceBusClient client)
        {
            //if processor is not initialized
            if (_serviceBusProcessor == null || _serviceBusProcessor.IsClosed)
            {
                // The two-string overload takes a topic and a subscription name, so each tenant
                // reads the "trigger" topic through a subscription named by its tenant id.
                _serviceBusProcessor = client.CreateProcessor("trigger", tenantId);
            }

            // Each instance adds its handlers to its own processor.
            _serviceBusProcessor.ProcessMessageAsync += _serviceBusProcessor_ProcessMessageAsync;
            // Both handlers are set here, before any start call, because the library requires a
            // message handler and an error handler before processing can start.
            _serviceBusProcessor.ProcessErrorAsync += _serviceBusProcessor_ProcessErrorAsync;
        }

        /// <summary>
        /// Start processing the messages
        /// </summary>
        public async Task StartProcessingAsync()
        {
            await _serviceBusProcessor.StartProcessingAsync();
        }

        /// <summary>
        /// Stop processing the messages
        /// </summary>
        public async Task StopProcessingAsync()
        {
            await _serviceBusProcessor.StopProcessingAsync();
        }

        /// <summary>
        /// Does nothing unless a ProcessDalrafenTriggerAsync handler is attached, so in that case
        /// the typed events never fire and the message is not completed here.
        /// </summary>
        private async Task _serviceBusProcessor_ProcessMessageAsync(ProcessMessageEventArgs args)
        {
            //call the processors
            if (ProcessDalrafenTriggerAsync != null)
            {
                //get the raw data
                var rawMessage = args.Message.Body.ToString();

                //deserialize and see what type it is
                var message = System.Text.Json.JsonSerializer.Deserialize<TriggerMessageContract>(rawMessage);
                // Example: a body whose Type is Forge is deserialized twice, first as
                // TriggerMessageContract and then as ForgeTriggerMessageContract; the BIM360
                // handlers run, then the base handlers, then completion.
                if(message.Type == TriggerTypes.General)
                {
                    var typedMessage = System.Text.Json.JsonSerializer.Deserialize<GenericTriggerMessageContract>(rawMessage);
                    if (ProcessGeneralTriggerAsync != null)
                    {
                        await invokeEach(ProcessGeneralTriggerAsync, typedMessage, args);
                    }
                }
                else if(message.Type == TriggerTypes.Forge)
                {
                    var typedMessage = System.Text.Json.JsonSerializer.Deserialize<ForgeTriggerMessageContract>(rawMessage);
                    if (ProcessBIM360TriggerAsync != null)
                    {
                        await invokeEach(ProcessBIM360TriggerAsync, typedMessage, args);
                    }
                }
                await invokeEach(ProcessDalrafenTriggerAsync, message, args);
                // Reached only after every handler has returned; if one throws, the remaining
                // handlers and this call are skipped.
                await args.CompleteMessageAsync(args.Message);
            }
        }

        // Awaits each handler of the event in turn, so that all of them have finished before the
        // message is completed.
        private static async Task invokeEach<T>(Func<T, ProcessMessageEventArgs, Task> handlers, T message, ProcessMessageEventArgs args)
        {
            // The invocation list holds subscribers in the order they were added, and each entry
            // has the event's own delegate type, so the cast holds.
            foreach (Func<T, ProcessMessageEventArgs, Task> handler in handlers.GetInvocationList())
            {
                await handler(message, args);
            }
        }

        private async Task _serviceBusProcessor_ProcessErrorAsync(ProcessErrorEventArgs args)
        {
            //call the processors
            if (ProcessErrorAsync != null)
            {
                // Only this class's subscribers see errors; with none attached, the error args go
                // nowhere.
                await ProcessErrorAsync(args);
            }
        }

        #region Events

        public event Func<TriggerMessageContract, ProcessMessageEventArgs, Task> ProcessDalrafenTriggerAsync;
        public event Func<ForgeTriggerMessageContract, ProcessMessageEventArgs, Task> ProcessBIM360TriggerAsync;
        public event Func<GenericTriggerMessageContract, ProcessMessageEventArgs, Task> ProcessGeneralTriggerAsync;
        public event Func<ProcessErrorEventArgs, Task> ProcessErrorAsync;

        #endregion

        #region IDisposable
        public async ValueTask DisposeAsync()
        {
            _serviceBusProcessor.ProcessMessageAsync -= _serviceBusProcessor_ProcessMessageAsync;
            _serviceBusProcessor.ProcessErrorAsync -= _serviceBusProcessor_ProcessErrorAsync;
            // Disposing closes only this instance's own processor.
            await _serviceBusProcessor.DisposeAsync();
            
        }
        #endregion
    }
}
