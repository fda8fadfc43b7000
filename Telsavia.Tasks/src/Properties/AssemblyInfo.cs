using System.Runtime.CompilerServices;

// The monitoring service host reads ScheduleTimeUtils.OnceADayInMS; the tests reach the managers' internal members.
[assembly: InternalsVisibleTo("Dalrafen.MonitoringService")]
[assembly: InternalsVisibleTo("Telsavia.Tasks.Tests")]
