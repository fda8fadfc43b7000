using System;
using System.Reflection;
using System.Threading;
using Xunit;

namespace Telsavia.MonitoringService.Tests
{
    public class LicenceCheckTests
    {
        // The licence server refuses (its stand-in refuses every product), so start-up waits in the
        // licence check and nothing behind it starts.
        [Fact]
        public void StartWaitsWhileTheLicenceIsRefused()
        {
            Environment.SetEnvironmentVariable("DALRAFENLICENSE", "5053@127.0.0.1");
            var controller = new ServiceController();
            var start = new Thread(controller.Start) { IsBackground = true };
            start.Start();

            Assert.False(start.Join(5000));
            Assert.False((bool)typeof(ServiceController).GetField("_found", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(controller));
            Assert.False(controller.IsStarted);
        }
    }
}
