/*
 * Parameter attribute holding a single bool fixed by its constructor, at most one per parameter.
 */
using System;

namespace System.Diagnostics.CodeAnalysis
{
    [global::System.AttributeUsage(System.AttributeTargets.Parameter, AllowMultiple = false)]
    internal sealed class ReturnFlagAttribute : Attribute
    {
        public bool ReturnValue { get; }

        public ReturnFlagAttribute(bool returnValue) => ReturnValue = returnValue;
    }
}
