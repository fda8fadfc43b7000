/*
 * Marker attribute with no data, usable on methods, properties, fields, parameters and return
 * values.
 */
namespace System.Diagnostics.CodeAnalysis
{
    /// <summary>
    /// AllowMultiple lets the same target carry it more than once.
    /// </summary>
    [global::System.AttributeUsage(System.AttributeTargets.Method |
                     System.AttributeTargets.Property |
                     System.AttributeTargets.Field |
                     System.AttributeTargets.Parameter |
                     System.AttributeTargets.ReturnValue,
                     AllowMultiple = true)]
    internal sealed class AnnotationAttribute : System.Attribute
    {
        public AnnotationAttribute() { }
    }
}
