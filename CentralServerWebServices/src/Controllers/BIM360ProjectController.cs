/*
 * Serves administrator REST endpoints that read stored BIM360 project records and list the
 * metadata fields a BIM360 folder offers. GetAll and Get map database records into
 * SkyscraperProject response models. For each model they ask the same repository whether its
 * BIM360 id is already linked to a Dalrafen project. GetProjectMetadataNames instead loads the
 * BIM360 OAuth token stored for a Dalrafen project, calls BIM360Service with it, and returns three
 * fixed built-in fields followed by the folder's custom attributes. Each action catches every
 * exception and turns it into an error response.
 */
using AdministratorConsole.Core.DataAccess;
using AdministratorConsole.Core.Globals;
using AdministratorConsole.Core.Services;
using AdministratorConsole.Core.Services.Models;
using AdministratorConsole.ProjectType.SpacePlanning;
using CentralServerWebServices.Filters;
using CentralServerWebServices.Models.REST;
using Swashbuckle.Swagger.Annotations;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Web;
using System.Web.Http;

namespace CentralServerWebServices.Controllers
{
    /// <summary>
    /// By default every action needs authentication and the Administrator role;
    /// GetProjectMetadataNames declares its own filters that also accept service and security
    /// tokens of the listed token types.
    /// </summary>
    [AuthenticationFilter]
    [RoleAuthorizationFilter(Roles = "Administrator")]
    [System.Web.Http.RoutePrefixAttribute("REST/BIM360Project")]
    public class BIM360ProjectController : ApiController
    {
        static log4net.ILog _Log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// The default repository is built from the global connection string; the injecting
        /// constructor replaces it.
        /// </summary>
        private ISkyscraperProjectDataAccess _skyscraperRepository = new SkyscraperProjectDataAccess(DatabaseConnectionStrings.DatabaseConnectionString);

        /// <summary>
        /// Used when the controller is created without injection, so the field initializer's
        /// database-backed repository stays in place.
        /// </summary>
        public BIM360ProjectController()
        {

        }

        public BIM360ProjectController(ISkyscraperProjectDataAccess skyscraperRepository)
        {
            // Field initializers run before this body, so a default repository is still created
            // and then overwritten here.
            _skyscraperRepository = skyscraperRepository;
        }

        /// <summary>
        /// Returns one model per stored record, and each model costs one extra
        /// IsAssignedToDalrafenProject call, so 3 records mean 1 GetAll call plus 3 lookups.
        /// </summary>
        [SwaggerResponse(HttpStatusCode.OK, "response", typeof(IOrderedEnumerable<SkyscraperProject>))]
        public HttpResponseMessage GetAll()
        {
            try
            {
                _Log.Info("Retrieving bim360 projects via the API..." + Request.RequestUri);
                IList<AdministratorConsole.Core.Models.DB.SkyscraperProject> allBim360Projects = new List<AdministratorConsole.Core.Models.DB.SkyscraperProject>();
                allBim360Projects = _skyscraperRepository.GetAll();
                List<SkyscraperProject> models = new List<SkyscraperProject>();


                foreach (AdministratorConsole.Core.Models.DB.SkyscraperProject sp in allBim360Projects)
                {
                    SkyscraperProject model = new SkyscraperProject(sp);
                    // The assignment flag is computed here per request rather than read from the
                    // stored record.
                    model.IsAssignedToProject = _skyscraperRepository.IsAssignedToDalrafenProject(model.BIM360Id);
                    models.Add(model);
                }
                // One model is added per record, so this count equals the number of models
                // returned.
                _Log.Info("Found " + allBim360Projects.Count + " bim360 projects.");
                return Request.CreateResponse(HttpStatusCode.OK, models);
            }
            catch (Exception e)
            {
                // A failure in any single lookup discards the whole list and yields a 500 with a
                // fixed message.
                _Log.Error("An unexpected error occured processing the task details", e);
                return Request.CreateResponse(HttpStatusCode.InternalServerError, "An unexpected error occured processing the task details");
            }
        }

        /// <summary>
        /// Looks up one record by the id in the route segment; there is no separate not-found
        /// response, so any failure ends in the 500 branch.
        /// </summary>
        [SwaggerResponse(HttpStatusCode.OK, "response", typeof(SkyscraperProject))]
        [Route("{bim360ProjectId}")]
        public HttpResponseMessage Get(string bim360ProjectId)
        {
            try
            {
                _Log.Info("Retrieving a bim360 project via the API..." + Request.RequestUri);
                SkyscraperProject model = new SkyscraperProject(_skyscraperRepository.GetBySkyscraperId(bim360ProjectId));
                model.IsAssignedToProject = _skyscraperRepository.IsAssignedToDalrafenProject(model.BIM360Id);
                _Log.Info(String.Format("Found a bim360 project {0} with Id: {1}", model.Name, model.Id));
                return Request.CreateResponse(HttpStatusCode.OK, model);
            }
            catch (Exception e)
            {
                _Log.Error("An unexpected error occured processing the task details", e);
                return Request.CreateResponse(HttpStatusCode.InternalServerError, "An unexpected error occured processing the task details");
            }
        }

        /// <summary>
        /// Route segments give the Dalrafen project and the BIM360 project, while the optional
        /// folderId comes from the query string.
        /// </summary>
        [SwaggerResponse(HttpStatusCode.OK, "response", typeof(List<BIM360MetadataField>))]
        [AuthenticationFilter(AcceptServiceToken=true,AcceptSecurityToken=true)]
        [RoleAuthorizationFilter(Roles = "Administrator", SupportedTokenTypes = new AdministratorConsole.Core.Models.DalrafenOAuthTokenType[] { AdministratorConsole.Core.Models.DalrafenOAuthTokenType.Autodesk, AdministratorConsole.Core.Models.DalrafenOAuthTokenType.Microsoft, AdministratorConsole.Core.Models.DalrafenOAuthTokenType.ThreeLegged, AdministratorConsole.Core.Models.DalrafenOAuthTokenType.TwoLegged })]
        [Route("{dalrafenProjectId}/metadata/{bim360id}")]
        public HttpResponseMessage GetProjectMetadataNames(string dalrafenProjectId, string bim360id, string folderId = null)
        {
            try
            {
                _Log.Info("Retrieving a bim360 metadata names via the API..." + Request.RequestUri);

                // The same token-type key drives both the global existence check and the
                // per-project token lookup.
                string tokenType = "BIM360";
                var innerOAuthService = new OAuthService(DatabaseConnectionStrings.DatabaseConnectionString, DatabaseConnectionStrings.ProjectConnectionString);
                // If no BIM360 token is stored at all, the request gets a 404 before any
                // project-specific lookup.
                if (innerOAuthService.GetAllOauthTokens(tokenType).Count <= 0)
                {
                    return Request.CreateErrorResponse(HttpStatusCode.NotFound, "No oAuth token in the database for :" + tokenType);
                }

                var oauthToken = innerOAuthService.GetProjectOAuthToken(dalrafenProjectId, tokenType);
                // A missing or invalid project token is thrown rather than returned, so it reaches
                // the generic catch and becomes a 500.
                if (oauthToken == null)
                {
                    throw new Exception("No BIM360 OAuthToken for this project ?" + dalrafenProjectId);
                }
                if (oauthToken.InvalidToken)
                {
                    throw new System.ApplicationException("The BIM360 Token specified is invalid?");
                }
                // The folder id may arrive URL-encoded, for example "a%3Ab" becomes "a:b" before
                // being passed to the service.
                folderId = HttpUtility.UrlDecode(folderId);
                var bim360service = new BIM360Service(oauthToken.AuthToken);
                List<BIM360CustomMetadata> matchingFolderMetaDatas = bim360service.GetCustomMetadata(bim360id,folderId);

                var response = new List<BIM360MetadataField>();

                // The three built-in fields always come first, in this order, whatever the service
                // returns.
                response.Add(new BIM360MetadataField()
                {
                    type = "BuiltIn",
                    id = "file_name",
                    name = "FileName"
                });
                response.Add(new BIM360MetadataField()
                {
                    type = "BuiltIn",
                    id = "lineageTitle",
                    name = "Title/Description"
                });
                response.Add(new BIM360MetadataField()
                {
                    type = "BuiltIn",
                    id = "dm_sys:approveState!label",
                    name = "Review Status"
                });
                foreach (BIM360CustomMetadata metaData in matchingFolderMetaDatas)
                {
                    // Custom ids get the "dm_attr_v1:" prefix, so attribute id 42 is listed as
                    // "dm_attr_v1:42"; its arrayValues pass through unchanged.
                    response.Add(new BIM360MetadataField()
                    {
                        type = "Custom",
                        id = String.Format("dm_attr_v1:{0}", metaData.id),
                        name = metaData.name,
                        arrayValues = metaData.arrayValues
                    });
                }
                return Request.CreateResponse(HttpStatusCode.OK, response);
            }
            catch (System.IO.FileNotFoundException fnfe)
            {
                // A FileNotFoundException raised while fetching metadata is reported as 404,
                // distinct from the 500 used for everything else.
                _Log.Error("The given OAuth cannot find the given project/folder's metadata",fnfe);
                return Request.CreateResponse(HttpStatusCode.NotFound, "The given credentials cannot find the given project folder's metadata");
            }
            catch (Exception e)
            {
                _Log.Error("An unexpected error occured processing the bim360 details", e);
                return Request.CreateResponse(HttpStatusCode.InternalServerError, "An unexpected error occured processing the task details");
            }
        }
    }
}
