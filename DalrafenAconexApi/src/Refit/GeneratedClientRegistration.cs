using DalrafenAconexApi;

namespace Refit.Implementation
{
    /// <summary>
    /// Refit's source generator writes the IAconexClient implementation but registers it with
    /// RestService only on .NET 5 and later (a module initializer under NET5_0_OR_GREATER). On .NET
    /// Framework the same registration is done here, when the assembly loads; without it
    /// RestService.For would ask for the reflection request builder.
    /// </summary>
    internal static partial class GeneratedDalrafenAconexApi
    {
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void RegisterOnNetFramework()
        {
            RestService.RegisterGeneratedFactory<IAconexClient>((client, requestBuilder) => new DalrafenAconexApiIAconexClient(client, requestBuilder));
            RestService.RegisterGeneratedSettingsFactory<IAconexClient>((client, settings) => new DalrafenAconexApiIAconexClient(client, settings));
        }
    }
}

namespace System.Runtime.CompilerServices
{
    /// <summary>.NET Framework lacks this attribute; the compiler honours a copy of it.</summary>
    [AttributeUsage(AttributeTargets.Method, Inherited = false)]
    internal sealed class ModuleInitializerAttribute : Attribute
    {
    }
}
