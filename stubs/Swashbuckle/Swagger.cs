// Stand-in for the parts of Swashbuckle 5 (Swashbuckle.Core) that a Web API app's SwaggerConfig
// calls. Swashbuckle is not served here, so no documentation is generated: EnableSwagger refuses
// with NotSupportedException, which the caller's set-up catches and logs.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Web.Http;
using System.Web.Http.Description;

namespace Swashbuckle.Swagger
{
    public class Parameter
    {
        public string name;
        public string @in;
        public string description;
        public bool? required;
        public string type;
    }

    public class Operation
    {
        public string description;
        public IList<Parameter> parameters;
    }

    public class PathItem
    {
        public Operation get;
        public Operation put;
        public Operation post;
        public Operation delete;
    }

    public class SwaggerDocument
    {
        public IDictionary<string, PathItem> paths;
    }

    public class SchemaRegistry
    {
    }

    public interface IOperationFilter
    {
        void Apply(Operation operation, SchemaRegistry schemaRegistry, ApiDescription apiDescription);
    }

    public interface IDocumentFilter
    {
        void Apply(SwaggerDocument swaggerDoc, SchemaRegistry schemaRegistry, IApiExplorer apiExplorer);
    }
}

namespace Swashbuckle.Application
{
    using Swashbuckle.Swagger;

    public class ApiKeySchemeBuilder
    {
        public ApiKeySchemeBuilder Description(string description) { return this; }
        public ApiKeySchemeBuilder Name(string name) { return this; }
        public ApiKeySchemeBuilder In(string @in) { return this; }
    }

    /// <summary>
    /// Every setting here is discarded, unlike Swashbuckle, whose SwaggerDocsConfig records each
    /// one for the generated document; ApiKey returns a new builder that nothing keeps.
    /// </summary>
    public class SwaggerDocsConfig
    {
        public void SingleApiVersion(string version, string title) { }
        public void PrettyPrint() { }
        public ApiKeySchemeBuilder ApiKey(string name) { return new ApiKeySchemeBuilder(); }
        public void IncludeXmlComments(string filePath) { }
        public void IgnoreObsoleteProperties() { }
        public void DescribeAllEnumsAsStrings(bool camelCase = true) { }
        public void OperationFilter<TFilter>() where TFilter : IOperationFilter, new() { }
        public void DocumentFilter<TFilter>() where TFilter : IDocumentFilter, new() { }
    }

    public class SwaggerUiConfig
    {
        public void DocumentTitle(string title) { }
        public void DisableValidator() { }
        public void CustomAsset(string path, Assembly resourceAssembly, string resourceName) { }
        public void EnableApiKeySupport(string name, string apiKeyIn) { }
    }

    public class SwaggerEnabledConfiguration
    {
        /// <summary>
        /// Registers nothing here, unlike Swashbuckle, which maps the Swagger UI under
        /// routeTemplate.
        /// </summary>
        public void EnableSwaggerUi(string routeTemplate, Action<SwaggerUiConfig> configure) { }
    }

    public static class HttpConfigurationExtensions
    {
        public static SwaggerEnabledConfiguration EnableSwagger(this HttpConfiguration httpConfig, string routeTemplate, Action<SwaggerDocsConfig> configure)
        {
            throw new NotSupportedException("Swashbuckle is not available on this server; no API documentation is served.");
        }
    }
}
