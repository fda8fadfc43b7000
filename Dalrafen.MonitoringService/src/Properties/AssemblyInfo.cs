using System.Runtime.CompilerServices;

// log4net reads its settings from Dalrafen.MonitoringService.exe.config.
[assembly: log4net.Config.XmlConfigurator(Watch = true)]
[assembly: InternalsVisibleTo("MonitoringService.Tests")]
