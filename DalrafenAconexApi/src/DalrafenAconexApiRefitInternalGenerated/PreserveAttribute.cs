/*
 * Defines an internal sealed attribute that carries two boolean flags and no logic. It is kept out
 * of code-coverage figures and hidden from editor completion, and warning 1591 for missing XML
 * docs is silenced around it.
 */
#pragma warning disable 1591

namespace DalrafenAconexApiRefitInternalGenerated
{
    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    [System.AttributeUsage(System.AttributeTargets.Class | System.AttributeTargets.Struct | System.AttributeTargets.Enum | System.AttributeTargets.Constructor | System.AttributeTargets.Method | System.AttributeTargets.Property | System.AttributeTargets.Field | System.AttributeTargets.Event | System.AttributeTargets.Interface | System.AttributeTargets.Delegate)]
    internal sealed class PreserveAttribute : System.Attribute
    {
        #pragma warning disable 1591
        public bool AllMembers;
        public bool Conditional;
        #pragma warning restore 1591
    }
}

#pragma warning restore 1591
