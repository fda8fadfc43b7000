/*
 * Owns the Azure Service Bus client and processor for one tenant and connects them to a
 * TriggerEventHandlers instance. The constructor only stores configuration. Start builds client
 * options, creates the client and processor, attaches the four handler delegates and starts
 * processing on a background task. Stop and Dispose act on the processor that Start creates, so
 * Start must run first. Dispose detaches the same handlers that Start attached, which is why the
 * handlers object is kept.
 */
using Azure.Messaging.ServiceBus;
using Telsavia.Tasks.DataAccess;
using IntegrationEventProcessor;
using log4net;
using System;
using System.Net;
using System.Reflection;
using System.Threading.Tasks;

namespace Telsavia.Tasks.IntegrationEvents
{
  internal class TriggerManager : IDisposable
  {
    private static readonly ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

    private string _connectionString;
    private string _tenantId;
    private string? _webProxy;
    private ServiceBusTransportType _transportType;
    private IntegrationEventServiceClient _client;
    private DalrafenTriggerProcessor _processor;
    private bool disposedValue;
    private TriggerEventHandlers _triggerEventHandlers;

    internal TriggerManager(string connectionString, string tenantId, string? webProxy, string transportType)
    {
      _connectionString = connectionString;
      _tenantId = tenantId;
      _webProxy = webProxy;
      // Only "tcp", in any case, selects AmqpTcp. Any other value, such as "websockets" or an
      // empty string, selects AmqpWebSockets, and a null value throws here.
      _transportType = transportType.ToLower() == "tcp" ? ServiceBusTransportType.AmqpTcp : ServiceBusTransportType.AmqpWebSockets;
    }

    internal void Start(TriggerEventHandlers eventHandlers)
    {
      _log.Info("Starting Trigger Manager client for tenant with transport type: " + _transportType.ToString());

      ServiceBusClientOptions clientOptions = new ServiceBusClientOptions()
      {
        TransportType = _transportType,
      };

      // A null or empty proxy leaves the options without a proxy.
      if (!string.IsNullOrEmpty(_webProxy))
      {
        clientOptions.WebProxy = new WebProxy(_webProxy);
      }

      _client = new IntegrationEventServiceClient(_connectionString, clientOptions);
      if (_client == null)
      {
        _log.Info("IntegrationEventServiceClient was NOT created!");
        return;
      }

      _processor = _client.CreateProcessor(_tenantId);
      if ((_processor == null) || _processor.IsClosed)
      {
        _log.Info("IntegrationEventServiceClient PROCESSOR was NOT created or is Closed!");
      }
      _processor.ProcessDalrafenTriggerAsync += eventHandlers.DalrafenTriggerEvent;
      _processor.ProcessBIM360TriggerAsync += eventHandlers.BIM360TriggerEvent;
      _processor.ProcessGeneralTriggerAsync += eventHandlers.GeneralTriggerEvent;
      _processor.ProcessErrorAsync += eventHandlers.ProcessErrorAsyncEvent;
      _triggerEventHandlers = eventHandlers;

      // Start returns without waiting for processing to begin. An exception from
      // StartProcessingAsync is raised inside the background task rather than to the caller of
      // Start.
      System.Threading.Tasks.Task.Run(async () =>
      {
        await _processor.StartProcessingAsync();
      });
    }

    internal void Stop()
    {
      // Stop also returns at once, so processing may still be running when it returns.
      System.Threading.Tasks.Task.Run(async () =>
      {
        await _processor.StopProcessingAsync();
      });
    }

    /// <summary>
    /// disposedValue guards this method, so a second call does nothing. Handlers are removed before
    /// the processor is disposed, and any exception thrown synchronously by DisposeAsync is
    /// ignored.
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
            _processor.DisposeAsync();
          }
          catch
          {
          }
        }

        disposedValue = true;
      }
    }

    public void Dispose()
    {
      // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
      Dispose(disposing: true);
      GC.SuppressFinalize(this);
    }
  }
}
