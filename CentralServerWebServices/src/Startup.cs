using Owin;

namespace CentralServerWebServices
{
    public class Startup
    {
        // This code configures SignalR. You can find additional details at https://github.com/SignalR/SignalR/wiki/Extensibility.
        // Register the default hubs route: ~/signalr
        public void Configuration(IAppBuilder app)
        {
            // Without this mapping, no hub endpoint exists for clients to connect to.
            app.MapSignalR();
        }
    }
}
