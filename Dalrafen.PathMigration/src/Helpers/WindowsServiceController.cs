/*
 * Stops a named Windows service and later restarts it only if it had been running. Stop records
 * the service's status in InitialStateOfService, then stops the service and waits until it has
 * stopped. Start does nothing unless that recorded status was Running, so Stop must be called
 * first on the same instance. Failures in either method are printed to the console, not thrown.
 */
using Dalrafen.PathMigration.Models;
using System;
using System.Runtime.Versioning;
using System.ServiceProcess;

namespace Dalrafen.PathMigration.Helpers
{
	[SupportedOSPlatform("windows")]
	class WindowsServiceController
	{
		private string _serviceName;
		public ServiceControllerStatus? InitialStateOfService { get; set; }

		public WindowsServiceController(string serviceName = "Dalrafen Monitoring Service")
		{
			_serviceName = serviceName;
		}

		internal void Start()
		{
			try
			{
				if (!InitialStateOfService.HasValue)
				{
					return;
				}

				if (InitialStateOfService.Value != ServiceControllerStatus.Running)
				{
					return;
				}

				// Scanning the installed services means a service that is not installed is skipped
				// without error.
				foreach (ServiceController sc in ServiceController.GetServices())
				{
					if (sc.ServiceName == _serviceName)
					{
						ServiceController svc = new ServiceController(_serviceName);
						if (svc.Status == ServiceControllerStatus.Stopped)
						{
							Logger.WriteLine("Starting " + _serviceName);
							svc.Start();
						}
					}
				}
			}
			catch (Exception e)
			{
				Console.WriteLine($"====== Unable to start the {_serviceName}. {e.Message}. A manual rescan might be required to see files.  ======");
			}
			finally
			{
				// Logged even when Start returned early or failed.
				Logger.WriteLine(_serviceName + " will start rescanning. This will take a while to populate files in existing Dalrafen projects...");
			}
		}

		internal void Stop()
		{
			try
			{
				Logger.WriteLine("Reading services...");
				foreach (ServiceController sc in ServiceController.GetServices())
				{
					if (sc.ServiceName == _serviceName)
					{
						ServiceController svc = new ServiceController(_serviceName);
						InitialStateOfService = svc.Status;
						if (svc.Status == ServiceControllerStatus.Running)
						{
							Logger.WriteLine("Stopping " + _serviceName);
							svc.Stop();
							svc.WaitForStatus(ServiceControllerStatus.Stopped);
						}
					}
				}
			}
			catch (Exception e)
			{
				Console.WriteLine($"====== Unable stop the {_serviceName}. {e.Message}. A manual rescan might be required to see files.  ======");
			}
		}
	}
}
