/*
 * Picks how the process runs: as a Windows service handed to ServiceBase.Run with Service1, or,
 * when started interactively under a debugger, by starting the controller directly on this thread.
 * The TLS flags are set first so later outgoing HTTPS calls can negotiate TLS 1.0 to 1.2.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.ServiceProcess;
using System.Threading;

namespace Telsavia.MonitoringService
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main()
        {
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls
                                                   | SecurityProtocolType.Tls11
                                                   | SecurityProtocolType.Tls12;

            // When interactive without a debugger, nothing is started and Main returns, ending the
            // process.
            if (Environment.UserInteractive)
            {
                if (Debugger.IsAttached)
                {
                    ServiceController sc = new ServiceController();
                    sc.Start();

                    // 3600000 ms is one hour, so Main stays blocked for an hour before returning.
                    Thread.Sleep(3600000);
                }
            }
            else
            {
                ServiceBase[] ServicesToRun;
                ServicesToRun = new ServiceBase[]
                    {
                        new Service1()
                    };
                ServiceBase.Run(ServicesToRun);
            }
        }


        /// <summary>
        /// Running as a consonle - instantiate the controller, start it up, loop until the user kills the process.
        /// </summary>
        static void runAsConsole()
        {
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls
                                                   | SecurityProtocolType.Tls11
                                                   | SecurityProtocolType.Tls12;
            ServiceController sc = new ServiceController();
            sc.Start();
            // -1 is Timeout.Infinite, so this thread blocks until the process is killed.
            Thread.Sleep(-1);
        }
    }
}
