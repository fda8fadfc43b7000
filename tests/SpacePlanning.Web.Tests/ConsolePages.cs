using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Hosting;
using System.Web.Mvc;
using System.Web.Routing;
using System.Web.SessionState;
using AdministratorConsole.Controllers;
using AdministratorConsole.Core.Globals;
using AdministratorConsole.Core.Models.DB;
using Xunit;

namespace SpacePlanning.Web.Tests
{
    /// <summary>
    /// The console's site as run-site.sh serves it (Global.asax, web.config, views, bin, Plugins; the
    /// plug-in's views from its own folder; this assembly added to bin for the host), hosted in-process
    /// by ASP.NET's own ApplicationHost, as the FastCGI server hosts it. Pages are asked for from behind the licence check: the signed-in user is set as
    /// RequiresAuthentication leaves it, and MVC runs everything else (routing, binding, filters,
    /// Razor views, child actions).
    /// </summary>
    public class ConsolePages : IDisposable
    {
        private readonly string _folder;
        private readonly PageHost _host;

        public ConsolePages(SpacePlanningSite site)
        {
            var repository = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(repository, "Enterprise.sln"))) repository = Path.GetDirectoryName(repository.TrimEnd('/'));
            _folder = site.NewFolder();
            var console = Path.Combine(repository, "AdministratorConsole");
            Copy(Path.Combine(console, "Views"), Path.Combine(_folder, "Views"));
            Copy(Path.Combine(repository, "AdministratorConsole.ProjectType.SpacePlanning.Web", "Views"), Path.Combine(_folder, "Views"));
            Copy(Path.Combine(console, "bin"), Path.Combine(_folder, "bin"));
            Copy(Path.Combine(console, "Plugins"), Path.Combine(_folder, "Plugins"));
            // this assembly (for the host), with what MEF needs to read its types when it reads bin
            foreach (var file in new[] { typeof(PageHost).Assembly.Location, typeof(Xunit.FactAttribute).Assembly.Location, typeof(Xunit.Abstractions.ITestOutputHelper).Assembly.Location })
                File.Copy(file, Path.Combine(_folder, "bin", Path.GetFileName(file)));
            File.Copy(Path.Combine(console, "Global.asax"), Path.Combine(_folder, "Global.asax"));
            var server = Regex.Match(DatabaseConnectionStrings.DatabaseConnectionString, @"127\.0\.0\.1,\d+").Value;
            File.WriteAllText(Path.Combine(_folder, "web.config"), File.ReadAllText(Path.Combine(console, "web.config")).Replace("127.0.0.1,14330", server));
            _host = (PageHost)ApplicationHost.CreateApplicationHost(typeof(PageHost), "/", _folder);
            _host.Start(site.User.Id);
        }

        private static void Copy(string from, string to)
        {
            foreach (var file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
            {
                var target = Path.Combine(to, file.Substring(from.TrimEnd('/').Length + 1));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target, true);
            }
        }

        private string _referrer;

        /// <summary>A page asked for; the forms posted next are sent from it (its address as the Referer).</summary>
        public Page Get(string url) => _host.Request("GET", _referrer = url, null, null, null);

        /// <summary>A form posted as the browser posts it (urlencoded name=value pairs).</summary>
        public Page Post(string url, params string[] fields)
        {
            var body = string.Join("&", Enumerable.Range(0, fields.Length / 2).Select(i => HttpUtility.UrlEncode(fields[2 * i]) + "=" + HttpUtility.UrlEncode(fields[2 * i + 1])));
            return _host.Request("POST", url, "application/x-www-form-urlencoded", Encoding.UTF8.GetBytes(body), _referrer);
        }

        /// <summary>A form with one file input posted as the browser posts it (multipart/form-data).</summary>
        public Page Upload(string url, string fileField, string path)
        {
            const string boundary = "----page-form-boundary";
            var body = new MemoryStream();
            void Write(string text) { var bytes = Encoding.UTF8.GetBytes(text); body.Write(bytes, 0, bytes.Length); }
            Write($"--{boundary}\r\nContent-Disposition: form-data; name=\"{fileField}\"; filename=\"{Path.GetFileName(path)}\"\r\nContent-Type: application/vnd.openxmlformats-officedocument.spreadsheetml.sheet\r\n\r\n");
            var content = File.ReadAllBytes(path);
            body.Write(content, 0, content.Length);
            Write($"\r\n--{boundary}--\r\n");
            return _host.Request("POST", url, "multipart/form-data; boundary=" + boundary, body.ToArray(), _referrer);
        }

        public void Dispose()
        {
            _host.Stop();
        }
    }

    [Serializable]
    public class Page
    {
        public int Status { get; set; }
        public string Location { get; set; }
        public string ContentType { get; set; }
        public string Disposition { get; set; }
        public byte[] Body { get; set; }
        public string Text => Encoding.UTF8.GetString(Body);

        /// <summary>
        /// The fields that the page's form posting to that action sends as rendered (inputs in it and those naming it by
        /// its id; a select's selected or first option; unticked boxes left out), with the given values put in (a box
        /// given a value is ticked).
        /// </summary>
        public string[] Form(string action, params string[] values)
        {
            var form = Regex.Match(Text, "<form (?:id=\"([^\"]*)\" )?method=\"post\"[^>]*action=\"" + Regex.Escape(action) + "\"[^>]*>(.*?)</form>", RegexOptions.Singleline);
            Assert.True(form.Success, "no form posting to " + action);
            var inside = form.Groups[2].Value + string.Concat(Regex.Matches(Text, "<input[^>]* form=\"" + Regex.Escape(form.Groups[1].Value) + "\"[^>]*>|<select[^>]* form=\"" + Regex.Escape(form.Groups[1].Value) + "\"[^>]*>.*?</select>", RegexOptions.Singleline)
                .Cast<Match>().Where(m => form.Groups[1].Success).Select(m => m.Value));
            var fields = new List<string>();
            var unticked = new List<string>();
            foreach (Match field in Regex.Matches(inside, "<input([^>]*)>|<select([^>]*)>(.*?)</select>", RegexOptions.Singleline))
            {
                var attributes = field.Groups[1].Value + field.Groups[2].Value;
                var name = Regex.Match(attributes, "name=\"([^\"]*)\"").Groups[1].Value;
                var box = attributes.Contains("type=\"checkbox\"") && !attributes.Contains("checked");
                if (box) unticked.Add(name);
                if (name == "" || box || attributes.Contains("type=\"submit\"") || attributes.Contains("type=\"file\"")) continue;
                var options = Regex.Matches(field.Groups[3].Value, "<option([^>]*)>([^<]*)").Cast<Match>().ToList();
                var option = options.FirstOrDefault(o => o.Groups[1].Value.Contains("selected")) ?? options.FirstOrDefault();
                var optionValue = option == null ? null : Regex.Match(option.Groups[1].Value, "value=\"([^\"]*)\"");
                var value = field.Groups[1].Success ? Regex.Match(attributes, "value=\"([^\"]*)\"").Groups[1].Value
                    : option == null ? "" : optionValue.Success ? optionValue.Groups[1].Value : option.Groups[2].Value;
                fields.Add(name);
                fields.Add(HttpUtility.HtmlDecode(value));
            }
            for (var i = 0; i < values.Length; i += 2)
            {
                var at = fields.IndexOf(values[i]);
                if (unticked.Contains(values[i]))
                {
                    // a box ticked: its value goes before the hidden default of the same name, as the browser sends it
                    fields.InsertRange(at < 0 ? fields.Count : at, new[] { values[i], values[i + 1] });
                    continue;
                }
                Assert.True(at >= 0 && at % 2 == 0, "the form posting to " + action + " has no field " + values[i]);
                fields[at + 1] = values[i + 1];
            }
            return fields.ToArray();
        }
    }

    /// <summary>The console's app domain side: one session, as the browser keeps it across requests.</summary>
    public class PageHost : MarshalByRefObject
    {
        private int _userId;
        private readonly HttpSessionStateContainer _session = new HttpSessionStateContainer("console", new SessionStateItemCollection(),
            new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false);

        public override object InitializeLifetimeService() => null;

        /// <summary>A first request starts the app (Global.asax's Application_Start).</summary>
        public void Start(int userId)
        {
            _userId = userId;
            // This assembly in bin names the plug-in, which the site loads from Plugins/: loaded first, as
            // the console's own bin holds nothing that names it.
            System.Reflection.Assembly.LoadFrom(Path.Combine(HttpRuntime.AppDomainAppPath, "Plugins", "SpacePlanning", "AdministratorConsole.ProjectType.SpacePlanning.Web.dll"));
            HttpRuntime.ProcessRequest(new PageRequest("GET", "", null, null, null));
        }

        public void Stop() => HttpRuntime.UnloadAppDomain();

        public Page Request(string method, string url, string contentType, byte[] body, string referrer)
        {
            var worker = new PageRequest(method, url, contentType, body, referrer == null ? null : "http://127.0.0.1" + referrer);
            var context = new HttpContext(worker);
            HttpContext.Current = context;
            SessionStateUtility.AddHttpSessionStateToContext(context, _session);
            var httpContext = new HttpContextWrapper(context);
            var requestContext = new RequestContext(httpContext, RouteTable.Routes.GetRouteData(httpContext));
            // as MvcHandler does: an optional route value left out is no value
            foreach (var optional in requestContext.RouteData.Values.Where(v => v.Value == UrlParameter.Optional).ToList()) requestContext.RouteData.Values.Remove(optional.Key);
            var controller = (Controller)ControllerBuilder.Current.GetControllerFactory().CreateController(requestContext, (string)requestContext.RouteData.Values["controller"]);
            controller.ActionInvoker = new SignedInActionInvoker();
            // left open: the pages read the user's roles lazily
            controller.ViewData["DalrafenUser"] = new RevitDataContext(DatabaseConnectionStrings.DatabaseConnectionString).RevitUsers.Single(u => u.Id == _userId);
            controller.ViewData["LicenseType"] = LicenseType.Host;
            controller.ViewData["ProjectPlugins"] = new List<ProjectPlugin> { new ProjectPlugin { Name = "Space Planning" } };
            ((IController)controller).Execute(requestContext);
            context.Response.Flush();
            HttpContext.Current = null;
            return worker.Page();
        }

        /// <summary>MVC's invoker less RequiresAuthentication, whose work (user, licence) is done above.</summary>
        private class SignedInActionInvoker : ControllerActionInvoker
        {
            protected override FilterInfo GetFilters(ControllerContext controllerContext, ActionDescriptor actionDescriptor)
            {
                var filters = base.GetFilters(controllerContext, actionDescriptor);
                foreach (var filter in filters.ActionFilters.OfType<RequiresAuthenticationAttribute>().ToList()) filters.ActionFilters.Remove(filter);
                return filters;
            }
        }
    }

    /// <summary>One request to the hosted site, its response kept whole (status, headers, bytes).</summary>
    internal class PageRequest : SimpleWorkerRequest
    {
        private readonly string _method, _contentType, _referrer;
        private readonly byte[] _body;
        private readonly MemoryStream _output = new MemoryStream();
        private readonly Dictionary<string, string> _headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private int _status = 200;

        public PageRequest(string method, string url, string contentType, byte[] body, string referrer)
            : base(url.Split('?')[0].TrimStart('/'), url.Contains("?") ? url.Substring(url.IndexOf('?') + 1) : "", TextWriter.Null)
        {
            _method = method; _contentType = contentType; _body = body ?? new byte[0]; _referrer = referrer;
        }

        public override string GetHttpVerbName() => _method;
        public override string GetKnownRequestHeader(int index) =>
            index == HeaderContentType ? _contentType : index == HeaderContentLength ? _body.Length.ToString() : index == HeaderReferer ? _referrer : base.GetKnownRequestHeader(index);
        public override byte[] GetPreloadedEntityBody() => _body;
        public override int GetPreloadedEntityBodyLength() => _body.Length;
        public override int GetTotalEntityBodyLength() => _body.Length;
        public override bool IsEntireEntityBodyIsPreloaded() => true;
        public override int ReadEntityBody(byte[] buffer, int size) => 0;
        public override void SendStatus(int statusCode, string statusDescription) => _status = statusCode;
        public override void SendKnownResponseHeader(int index, string value) => _headers[GetKnownResponseHeaderName(index)] = value;
        public override void SendUnknownResponseHeader(string name, string value) => _headers[name] = value;
        public override void SendResponseFromMemory(byte[] data, int length) => _output.Write(data, 0, length);

        public Page Page() => new Page
        {
            Status = _status, Body = _output.ToArray(),
            Location = _headers.TryGetValue("Location", out var location) ? location : null,
            ContentType = _headers.TryGetValue("Content-Type", out var type) ? type : null,
            Disposition = _headers.TryGetValue("Content-Disposition", out var disposition) ? disposition : null
        };
    }
}
