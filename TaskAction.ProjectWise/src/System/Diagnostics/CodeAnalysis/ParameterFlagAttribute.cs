/*
 * Parameter attribute that stores one bool given at construction and exposes it read-only.
 */
using System;
using System.Diagnostics.CodeAnalysis;

// ReSharper disable once CheckNamespace
namespace System.Diagnostics.CodeAnalysis
{
    /// <summary>
    /// Inherited = false keeps overriding members from inheriting it.
    /// </summary>
    [global::System.AttributeUsage(System.AttributeTargets.Parameter, Inherited = false)]
    internal class ParameterFlagAttribute : Attribute
    {
        public bool ParameterValue { get; }

        public ParameterFlagAttribute(bool parameterValue) => ParameterValue = parameterValue;
    }
}
