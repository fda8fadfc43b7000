/*
 * Data-free marker for properties, fields, parameters and return values; Inherited = false stops
 * overriding members from inheriting it.
 */
using System;

namespace System.Diagnostics.CodeAnalysis
{
    [global::System.AttributeUsage(
        global::System.AttributeTargets.Property | global::System.AttributeTargets.Field | global::System.AttributeTargets.Parameter | global::System.AttributeTargets.ReturnValue,
        Inherited = false)]
    internal sealed class ValueMarkerAttribute : Attribute { }
}
