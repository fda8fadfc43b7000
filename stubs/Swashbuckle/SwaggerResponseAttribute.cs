// Stand-in for Swashbuckle.Swagger.Annotations.SwaggerResponseAttribute (Swashbuckle 5 is not
// served): the documented answers of an action, kept as metadata.
using System;
using System.Net;

namespace Swashbuckle.Swagger.Annotations
{
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Class, AllowMultiple = true)]
    public class SwaggerResponseAttribute : Attribute
    {
        public SwaggerResponseAttribute(HttpStatusCode statusCode, string description = null, Type type = null)
        {
            StatusCode = (int)statusCode;
            Description = description;
            Type = type;
        }

        public int StatusCode { get; private set; }

        public string Description { get; set; }

        public Type Type { get; set; }
    }
}
