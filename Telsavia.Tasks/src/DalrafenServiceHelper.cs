using System;

namespace Telsavia.Tasks
{
    /// <summary>
    /// Builds the SOAP header the monitoring service signs its CentralServerWebServices calls with:
    /// the "MonitoringService" user and the hourly service token, which the services check with
    /// SecurityHelper.ServiceTokenValid.
    /// </summary>
    internal static class DalrafenServiceHelper
    {
        internal const string ServiceUserName = "MonitoringService";

        internal static object GetDalrafenServiceHeader(string server, Dalrafen.ServiceFactory.EndpointTypeEnum endpoint)
        {
            string token = Dalrafen.Tasks.Helpers.SecurityHelper.GenerateServiceToken();
            switch (endpoint)
            {
                case Dalrafen.ServiceFactory.EndpointTypeEnum.DalrafenHealth:
                    return new HealthService.DalrafenServiceHeader { UserName = ServiceUserName, Token = token, MachineName = Environment.MachineName };
                case Dalrafen.ServiceFactory.EndpointTypeEnum.DalrafenTasks:
                    return new TaskService.DalrafenServiceHeader { UserName = ServiceUserName, Token = token, MachineName = Environment.MachineName };
                default:
                    throw new ArgumentException("No service header for endpoint " + endpoint + " on " + server);
            }
        }
    }
}
