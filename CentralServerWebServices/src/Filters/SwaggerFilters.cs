using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Http.Description;
using AdministratorConsole.Core.Helpers;
using Swashbuckle.Swagger;

namespace CentralServerWebServices.Filters
{
    /// <summary>
    /// Documents the roles an operation requires (its RoleAuthorizationFilter's Roles).
    /// </summary>
    public class RoleAuthorizationSwaggerOperationFilter : IOperationFilter
    {
        public void Apply(Operation operation, SchemaRegistry schemaRegistry, ApiDescription apiDescription)
        {
            var filter = apiDescription.ActionDescriptor.GetCustomAttributes<RoleAuthorizationFilterAttribute>().FirstOrDefault()
                ?? apiDescription.ActionDescriptor.ControllerDescriptor.GetCustomAttributes<RoleAuthorizationFilterAttribute>().FirstOrDefault();
            if (filter != null && !String.IsNullOrEmpty(filter.Roles))
            {
                operation.description += " Requires one of the roles: " + filter.Roles + ".";
            }
        }
    }

    /// <summary>
    /// Documents the "Token" header of operations that need the service token.
    /// </summary>
    public class ServiceAuthenticationSwaggerOperationFilter : IOperationFilter
    {
        public void Apply(Operation operation, SchemaRegistry schemaRegistry, ApiDescription apiDescription)
        {
            if (apiDescription.ActionDescriptor.GetCustomAttributes<ServiceAuthenticationFilterAttribute>().Any()
                || apiDescription.ActionDescriptor.ControllerDescriptor.GetCustomAttributes<ServiceAuthenticationFilterAttribute>().Any())
            {
                if (operation.parameters == null)
                {
                    operation.parameters = new List<Parameter>();
                }
                operation.parameters.Add(new Parameter { name = AuthenticationFilterAttribute.TokenHeader, @in = "header", description = "Service token", required = true, type = "string" });
            }
        }
    }

    /// <summary>
    /// Leaves the space-planning operations out of the documentation while that project type is
    /// not licensed.
    /// </summary>
    public class SpacePlanningFilter : IDocumentFilter
    {
        public void Apply(SwaggerDocument swaggerDoc, SchemaRegistry schemaRegistry, IApiExplorer apiExplorer)
        {
            bool licensed;
            if (Bootstrapper.ProjectTypeLicensed.TryGetValue("spaceplanning", out licensed) && licensed)
            {
                return;
            }
            foreach (var path in swaggerDoc.paths.Keys.Where(p => p.IndexOf("SpacePlanning", StringComparison.OrdinalIgnoreCase) >= 0).ToList())
            {
                swaggerDoc.paths.Remove(path);
            }
        }
    }
}
