/*
 * Wraps the server's REST API for a command-line admin tool. A Controller is built from a host
 * name and an SSL flag, signs in once to get a Token, and then sends that token as a Bearer header
 * on every operation. Each operation first checks that a token exists. It then calls renewToken
 * when ShouldRenew reports expiry or less than ten minutes left, which replaces the shared _token
 * field before the request is built. Sign-in must therefore come before any other call on the same
 * instance. Failures come back as ApplicationException or SystemException carrying the HTTP status
 * and description, which the callers in Main catch and print.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RestSharp;
using DalrafenAdmin.Models;
using Newtonsoft.Json.Linq;
using System.Net;
using DalrafenAdmin.Properties;
using System.Threading.Tasks;

namespace DalrafenAdmin
{
    /// <summary>
    /// Holds the bearer credentials returned by sign-in or refresh. The property names match the
    /// JSON keys read at sign-in, and renewToken deserializes its response straight into this type,
    /// so renaming them breaks both paths.
    /// </summary>
    public class Token
    {
        public String access_token { get; set; }
        public String refresh_token { get; set; }
        public DateTime expires { get; set; }

        /// <summary>
        /// Returns true when the token has already expired or has under ten minutes left. Example:
        /// with expires at 12:05 UTC and the time now 12:00, the difference is 5 minutes, which is
        /// under 10, so it returns true; at 11:50 the difference is 15 and it returns false.
        /// expires must be UTC for the comparison with UtcNow to hold.
        /// </summary>
        public bool ShouldRenew()
        {
            if (expires < DateTime.UtcNow)
            {
                return true;
            }
            
            if ((expires - DateTime.UtcNow).TotalMinutes < 10)
            {
                return true;
            }
            return false;
        }
    }
    class Controller
    {
        /// <summary>
        /// Bound to the base URL set in the constructor; every request below uses a resource path
        /// relative to it.
        /// </summary>
        private RestClient _client;
        /// <summary>
        /// Null until a sign-in succeeds; afterwards renewToken may replace the whole object.
        /// </summary>
        private Token _token;
        public string Server { get; private set; }

        public bool UseSSL { get; private set; }

        internal Controller(string server, bool useSSL)
        {
            Server = server;
            UseSSL = useSSL;
            _client = new RestClient("http" + (useSSL?"s":"") + "://" + Server + "/CentralServerWebServices/REST");
        }

        /// <summary>
        /// Checks all required values before any network call and throws ApplicationException for
        /// the first one missing. Both modes need APIClientId from the settings. Key mode also
        /// needs APISecretKey, and user mode needs the user and password from the command line.
        /// </summary>
        internal void SignInByOptions(Options opts)
        {
            if (opts.UseKey)
            {
                if (string.IsNullOrEmpty(Properties.Settings1.Default.APIClientId))
                {
                    throw new ApplicationException("No Key is specified in the config file.");
                }
                if (string.IsNullOrEmpty(Properties.Settings1.Default.APISecretKey))
                {
                    throw new ApplicationException("No Secret Key is specified in the config file");
                }
                if (opts.Verbose)
                {
                    Console.WriteLine("Signing in with API Credentials.");
                }
                this.SignInWithAPIKey(Properties.Settings1.Default.APIClientId, Properties.Settings1.Default.APISecretKey);
            }
            else
            {
                // User sign-in still sends the configured client id alongside the user's
                // credentials.
                if (string.IsNullOrEmpty(Properties.Settings1.Default.APIClientId))
                {
                    throw new ApplicationException("No Key is specified in the config file.");
                }
                if (string.IsNullOrEmpty(opts.User))
                {
                    throw new ApplicationException("You must specify a user's credentials or to use the API key configuration.");
                }
                if (string.IsNullOrEmpty(opts.Password))
                {
                    throw new ApplicationException("If specifying a user, you must specify the credentials.");
                }
                
                if (opts.Verbose)
                {
                    Console.WriteLine("Signing in with User Credentials (" + opts.User + ")");
                }
                this.SignInWithUserCreds(Properties.Settings1.Default.APIClientId, opts.User, opts.Password);
            }
        }

        /// <summary>
        /// Posts ClientId, Username and Password as JSON to /Auth/Authenticate. On 200 it reads
        /// access_token, refresh_token and expires from the body. Any other status throws
        /// SystemException. If one of the three keys is absent, the indexer yields null and the
        /// ToString call throws.
        /// </summary>
        internal void SignInWithUserCreds(string clientId, string user, string pass)
        {
            var req = new RestRequest("/Auth/Authenticate", Method.POST);
            var creds = new Dictionary<string, string> {
                { "ClientId", clientId },
                { "Username", user },
                { "Password", pass }
            };
            req.AddJsonBody(creds);
            var resp = _client.Execute(req);
            if (resp.StatusCode == System.Net.HttpStatusCode.OK)
            {
                var respObj = JObject.Parse(resp.Content);
                var access_token = respObj["access_token"];
                var refresh_token = respObj["refresh_token"];
                var expires = respObj["expires"];
                // expires is parsed as a DateTimeOffset so any offset in the string is honoured,
                // then converted to UTC for ShouldRenew.
                _token = new Token
                {
                    access_token = access_token.ToString(),
                    refresh_token = refresh_token.ToString(),
                    expires = DateTimeOffset.Parse(expires.ToString()).UtcDateTime
                };
            }
            else
            {
                throw new SystemException("Authorization Error from Server: " + resp.StatusCode.ToString() + ": " + resp.StatusDescription);
            }
        }

        /// <summary>
        /// Same flow as SignInWithUserCreds, but the body carries ClientId and ClientSecret instead
        /// of user credentials.
        /// </summary>
        internal void SignInWithAPIKey(string appId, string secret)
        {
            var req = new RestRequest("/Auth/Authenticate", Method.POST);
            var creds = new Dictionary<string, string> {
                { "ClientId", appId },
                { "ClientSecret", secret }
            };
            req.AddJsonBody(creds);
            var resp = _client.Execute(req);
            if (resp.StatusCode == System.Net.HttpStatusCode.OK)
            {
                var respObj = JObject.Parse(resp.Content);
                var access_token = respObj["access_token"];
                var refresh_token = respObj["refresh_token"];
                var expires = respObj["expires"];
                _token = new Token
                {
                    access_token = access_token.ToString(),
                    refresh_token = refresh_token.ToString(),
                    expires = DateTimeOffset.Parse(expires.ToString()).UtcDateTime
                };
            }
            else
            {
                throw new SystemException("Authorization Error from Server: " + resp.StatusCode.ToString() + ": " + resp.StatusDescription);
            }
        }

        /// <summary>
        /// Posts to /Task/{id} with no body. Only 201 Created with no transport error counts as
        /// success, and the exception message includes the response body.
        /// </summary>
        internal void StartTask(int taskDefId)
        {
            if (_token == null)
            {
                throw new ApplicationException("Please sign in!");
            }
            if (_token.ShouldRenew())
            {
                this.renewToken();
            }
            // The {id} placeholder is filled by AddUrlSegment below.
            var req = new RestRequest("/Task/{id}", Method.POST);
            req.AddHeader("Authorization", "Bearer " + _token.access_token);
            req.AddUrlSegment("id", taskDefId.ToString());
            var resp = _client.Execute(req);
            if (resp.StatusCode == System.Net.HttpStatusCode.Created && resp.ErrorException==null)
            {
                return;
            }
            else
            {
                throw new ApplicationException("Invalid response from Dalrafen Webservice: " + resp.StatusCode.ToString() + ": " + resp.StatusDescription + " : " + resp.Content);
            }
        }

        /// <summary>
        /// Returns the deserialized project list. A transport error is reported with its exception
        /// type and kept as the inner exception. Otherwise a non-200 status is reported with its
        /// description.
        /// </summary>
        internal IList<DalrafenProject> GetAllProjects(string name = null)
        {
            if (_token == null)
            {
                throw new ApplicationException("Please sign in!");
            }
            if (_token.ShouldRenew())
            {
                this.renewToken();
            }
            var req = new RestRequest("/Projects/", Method.GET);
            req.AddHeader("Authorization", "Bearer " + _token.access_token);
            if(!String.IsNullOrEmpty(name))
            {
                // With a name, the resource is replaced so that, for example, name "Tower"
                // requests /Projects/name=Tower; with null or empty it stays /Projects/.
                req.Resource = "/Projects/name={name}";
                req.AddUrlSegment("name", name);
            }
            var resp = _client.Execute<List<DalrafenProject>>(req);
            if (resp.ErrorException == null && resp.StatusCode == System.Net.HttpStatusCode.OK)
            {
                return resp.Data;
            }
            else
            {
                if (resp.ErrorException != null)
                {
                    throw new ApplicationException("Error during GetAllProjects: " + resp.ErrorException.GetType().Name + ": " + resp.ErrorMessage, resp.ErrorException);
                }
                else
                {
                    throw new ApplicationException("Error from GetAllProjects, Status: " + resp.StatusCode.ToString() + ": " + resp.StatusDescription);
                }
            }
        }


        /// <summary>
        /// Resolves the project by name through GetAllProjects, then posts the archive settings for
        /// the first match. Both 200 and 201 count as success.
        /// </summary>
        internal void ArchiveProject(ArchiveProjectOptions opts)
        {
            if (_token == null)
            {
                throw new ApplicationException("Please sign in!");
            }
            if (_token.ShouldRenew())
            {
                this.renewToken();
            }
            var projects = this.GetAllProjects(opts.ProjectName);
            // A null or empty result stops here with ApplicationException, before any archive
            // request is sent.
            if (projects == null || projects.Count==0)
            {
                throw new ApplicationException("Did not find project named: " + opts.ProjectName);
            }
            var props = new Dictionary<string, object>();
            props["ArchiveLocation"] = opts.ArchiveLocation;
            props["ArchiveArtifacts"] = opts.IncludeArtifacts;
            // Sent unchanged from the option, where the help text gives -1 as all backup sets and
            // the default is 1.
            props["ArchiveBackupCount"] = opts.BackupsToInclude;
            var req = new RestRequest("/ArchiveProject/{id}", Method.POST);
            req.AddHeader("Authorization", "Bearer " + _token.access_token);
            // Only the first matching project is archived; any further matches are ignored.
            req.AddUrlSegment("id", projects[0].Id);
            req.AddJsonBody(props);
            var resp = _client.Execute(req);
            if(resp.ErrorException == null && (resp.StatusCode == System.Net.HttpStatusCode.OK || resp.StatusCode == System.Net.HttpStatusCode.Created))
            {
                return;
            }
            else
            {
                if(resp.ErrorException!=null)
                {
                    throw new ApplicationException("Error during ArchiveProject: " + resp.ErrorException.GetType().Name + ": " + resp.ErrorMessage,resp.ErrorException);
                }
                else
                {
                    throw new ApplicationException("Error from ArchiveProject, Status: " + resp.StatusCode.ToString() + ": " + resp.StatusDescription);
                }
            }
        }

        /// <summary>
        /// Posts the new project's properties as JSON to /Project. ProjectName arrives already
        /// passed through SwapInvalidChars by the caller. Both 200 and 201 count as success.
        /// </summary>
        internal void AddProject(AddProjectOptions opts)
        {
            if (_token == null)
            {
                throw new ApplicationException("Please sign in!");
            }
            if (_token.ShouldRenew())
            {
                this.renewToken();
            }
            var props = new Dictionary<string, object>();
            props["Name"] = opts.ProjectName;
            props["Number"] = opts.ProjectNumber;
            props["ProjectType"] = opts.ProjectType; 
            // Option names differ from the body keys here: TemplateProject is sent as
            // SourceProject, and RevitVersion as ExternalProjectRevitVersion.
            props["SourceProject"] = opts.TemplateProject;
            // RevitVersion is an int, so when it is not given on the command line it is sent as 0.
            props["ExternalProjectRevitVersion"] = opts.RevitVersion;
            props["BIM360Project"] = opts.BIM360ProjectName;
            props["WorkingFolder"] = opts.WorkingFolder;
            props["IsSecure"] = opts.SecureProject;
            var req = new RestRequest("/Project", Method.POST);
            req.AddHeader("Authorization", "Bearer " + _token.access_token);
            req.AddJsonBody(props);
            var resp = _client.Execute(req);
            if (resp.ErrorException == null && (resp.StatusCode == System.Net.HttpStatusCode.OK || resp.StatusCode == System.Net.HttpStatusCode.Created))
            {
                return;
            }
            else
            {
                if (resp.ErrorException != null)
                {
                    throw new ApplicationException("Error during ArchiveProject: " + resp.ErrorException.GetType().Name + ": " + resp.ErrorMessage, resp.ErrorException);
                }
                else
                {
                    throw new ApplicationException("Error from ArchiveProject, Status: " + resp.StatusCode.ToString() + ": " + resp.StatusDescription);
                }
            }
        }

        /// <summary>
        /// Lists every task server via GET /TaskServer/. A non-200 status and a transport error
        /// both produce the same message.
        /// </summary>
        internal IList<TaskServer> GetAllTaskServers()
        {
            if (_token == null)
            {
                throw new ApplicationException("Please sign in!");
            }
            if (_token.ShouldRenew())
            {
                this.renewToken();
            }
            var req = new RestRequest("/TaskServer/", Method.GET);
            req.AddHeader("Authorization", "Bearer " + _token.access_token);
            var resp = _client.Execute<List<TaskServer>>(req);
            if (resp.StatusCode == System.Net.HttpStatusCode.OK && resp.ErrorException == null)
            {
                return resp.Data;
            }
            else
            {
                throw new ApplicationException("Invalid response from Dalrafen Webservice: " + resp.StatusCode.ToString() + ": " + resp.StatusDescription);
            }
        }

        /// <summary>
        /// Same as the overload above but requests /TaskServer/{name}. It still returns a list,
        /// which callers treat as the set of matches.
        /// </summary>
        internal IList<TaskServer> GetAllTaskServers(string name)
        {
            if (_token == null)
            {
                throw new ApplicationException("Please sign in!");
            }
            if (_token.ShouldRenew())
            {
                this.renewToken();
            }
            var req = new RestRequest("/TaskServer/{name}", Method.GET);
            req.AddHeader("Authorization", "Bearer " + _token.access_token);
            req.AddUrlSegment("name", name);
            var resp = _client.Execute<List<TaskServer>>(req);
            if (resp.StatusCode == System.Net.HttpStatusCode.OK && resp.ErrorException == null)
            {
                return resp.Data;
            }
            else
            {
                throw new ApplicationException("Invalid response from Dalrafen Webservice: " + resp.StatusCode.ToString() + ": " + resp.StatusDescription);
            }
        }

        /// <summary>
        /// Sets Paused on the caller's object and sends the whole object as the JSON body of a
        /// PATCH to /TaskServer. Both 200 and 204 count as success.
        /// </summary>
        internal void SetTaskServerPaused(TaskServer ts, bool shouldPause)
        {
            if (_token == null)
            {
                throw new ApplicationException("Please sign in!");
            }
            if (_token.ShouldRenew())
            {
                this.renewToken();
            }
            var req = new RestRequest("/TaskServer", Method.PATCH);
            req.AddHeader("Authorization", "Bearer " + _token.access_token);
            // The passed-in object keeps the new Paused value even if the request then fails.
            ts.Paused = shouldPause;
            req.AddJsonBody(ts);
            var resp = _client.Execute(req);
            if (resp.StatusCode == System.Net.HttpStatusCode.OK || resp.StatusCode==System.Net.HttpStatusCode.NoContent)
            {
                return;
            }
            else
            {
                throw new ApplicationException("Invalid response from Dalrafen Webservice: " + resp.StatusCode.ToString() + ": " + resp.StatusDescription);
            }
        }

        /// <summary>
        /// Exchanges the refresh token for a new Token via GET /Auth/Refresh/{token}, sent without
        /// an Authorization header. On 200 the whole _token is replaced, including its refresh
        /// token; any other status throws SystemException.
        /// </summary>
        private void renewToken()
        {
            // Printed on every refresh, regardless of the Verbose option.
            Console.WriteLine("Refreshing Token...");
            var req = new RestRequest("/Auth/Refresh/{token}", Method.GET);
            req.AddUrlSegment("token", _token.refresh_token);
            var resp = _client.Execute<Token>(req);
            if (resp.StatusCode == System.Net.HttpStatusCode.OK)
            {
                 _token = resp.Data;
                _token = resp.Data;
                // SpecifyKind only relabels the deserialized value as UTC without shifting the
                // clock time, so ShouldRenew compares it with UtcNow as a UTC time.
                _token.expires = DateTime.SpecifyKind(_token.expires, DateTimeKind.Utc);
            }
            else
            {
                throw new SystemException("Refresh Authorization Error from Server: " + resp.StatusCode.ToString() + ": " + resp.StatusDescription);
            }
        }
    }
}
