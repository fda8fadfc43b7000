using System.Runtime.CompilerServices;

// The task engine (018) calls the library's internal helpers (CreateJSONHelper, GetAllDataWebHooks).
[assembly: InternalsVisibleTo("Telsavia.Tasks")]
[assembly: InternalsVisibleTo("Dalrafen.SkyScraperApiProxy.Tests")]
