/*
 * Marker attribute for constructors; it carries no data and allows one use per constructor.
 */
using System;

namespace Newtonsoft.Json
{
    [AttributeUsage(AttributeTargets.Constructor, AllowMultiple = false)]
    internal sealed class ConstructorMarkerAttribute : Attribute
    {

    }
}
