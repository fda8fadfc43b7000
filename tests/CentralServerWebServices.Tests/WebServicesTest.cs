/*
 * Backs the web service tests with helpers that seed rows into the central database and read them
 * back, each through its own short-lived RevitDataContext on the same connection string. It also
 * builds what a real request would carry: the SOAP header of a signed-in client, a Web API
 * controller with its configuration and claims, and an HttpContext for calls that read the current
 * request. Seeding helpers submit before they return, so a test can pass the returned project or
 * model straight into the next helper.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Security.Claims;
using System.Web;
using System.Web.Http;
using System.Web.Services.Protocols;
using AdministratorConsole.Core.Globals;
using AdministratorConsole.Core.Helpers;
using AdministratorConsole.Core.Models;
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Core.Tests;
using CentralServerWebServices.Filters;
using Xunit;

namespace CentralServerWebServices.Tests
{
    /// <summary>
    /// The app's services and controllers, made in-process as the app makes them, on the SQL
    /// Server stand-in (the central database of CoreDatabase).
    /// </summary>
    [Collection("Core database")]
    public abstract class WebServicesTest
    {
        protected const string Machine = "WORKSTATION1";

        protected readonly CoreDatabase Database;

        protected WebServicesTest(CoreDatabase database)
        {
            Database = database;
        }

        /// <summary>Runs a call that reads the current HTTP request, inside one made for it.</summary>
        protected static T InRequest<T>(Func<T> call)
        {
            // The request points at the app's base URL on the local host, and the response writes
            // to TextWriter.Null, so anything the call writes out is discarded.
            HttpContext.Current = new HttpContext(new HttpRequest("", "http://127.0.0.1/CentralServerWebServices/", ""), new HttpResponse(TextWriter.Null));
            try
            {
                return call();
            }
            finally
            {
                // Cleared in finally, so a call that throws still leaves no request behind for the
                // next test on the thread.
                HttpContext.Current = null;
            }
        }

        protected static string Db => DatabaseConnectionStrings.DatabaseConnectionString;

        protected static void Submit(Action<RevitDataContext> change)
        {
            using (var context = new RevitDataContext(Db))
            {
                change(context);
                // Rows queued with InsertOnSubmit in the action reach the database only here; the
                // context is disposed right after, so anything the action leaves unsubmitted is
                // lost.
                context.SubmitChanges();
            }
        }

        protected static T Read<T>(Func<RevitDataContext, T> query)
        {
            using (var context = new RevitDataContext(Db))
            {
                // The query has to finish inside the call, for example with Single, First or
                // ToList; a deferred query returned from here would run against a disposed
                // context.
                return query(context);
            }
        }

        protected static void SetSetting(string name, string value)
        {
            Submit(context =>
            {
                // This is an upsert on the name: a missing setting is inserted with DataType
                // "string", and an existing one only has its Value overwritten.
                var setting = context.SystemSettings.FirstOrDefault(s => s.Name == name);
                if (setting == null)
                {
                    context.SystemSettings.InsertOnSubmit(new SystemSetting { Name = name, Value = value, DataType = "string" });
                }
                else
                {
                    setting.Value = value;
                }
            });
        }

        /// <summary>The SOAP header of a signed-in client of the user.</summary>
        protected static DalrafenServiceHeader Header(RevitUser user)
        {
            // The token is generated for the same email and Machine that the header carries, so
            // the pair matches what a signed-in client on WORKSTATION1 would send.
            return new DalrafenServiceHeader { UserName = user.Email, MachineName = Machine, Token = SecurityHelper.GenerateSecurityToken(user.Email, Machine) };
        }

        protected static Project AddProject(string name, string revitServerVersion = "2020")
        {
            // Number is the upper-cased name, so "Harbour" gets "HARBOUR"; the project is active
            // and marked database-ready on its project database.
            var project = new Project
            {
                ExternalId = Guid.NewGuid().ToString(),
                Name = name,
                Number = name.ToUpper(),
                ProjectDatabase = CoreDatabase.ProjectDatabaseName,
                RevitServerVersion = revitServerVersion,
                WorkingFolder = "/projects/" + name,
                Active = true,
                DatabaseReady = true,
                DateCreated = DateTime.Now
            };
            Submit(context => context.Projects.InsertOnSubmit(project));
            return project;
        }

        protected static RevitServerModel AddModel(Project project, string path)
        {
            // Each model gets fresh ExternalId and DalrafenModelId values, so models added in one
            // test never collide on them.
            var model = new RevitServerModel
            {
                Path = path,
                ProjectId = project.Id,
                LastModified = DateTime.Now,
                RevitVersion = "2020",
                ExternalId = Guid.NewGuid().ToString(),
                DalrafenModelId = Guid.NewGuid()
            };
            Submit(context => context.RevitServerModels.InsertOnSubmit(model));
            return model;
        }

        protected static TaskSchedule AddTaskSchedule(Project project, string name, string scope, params (string Name, string Value)[] parameters)
        {
            var schedule = new TaskSchedule
            {
                Name = name,
                Enabled = true,
                TaskType = "ExportTask.Export",
                Scope = scope,
                Target = "",
                ProjectId = project.Id,
                ScheduleOption = "None",
                ManualLaunchable = true,
                Priority = 5,
                LastModified = DateTime.Now
            };
            foreach (var parameter in parameters)
            {
                // Parameters join the schedule's own collection, so the single submit below
                // inserts them together with the schedule.
                schedule.TaskScheduleParameters.Add(new TaskScheduleParameter { Name = parameter.Name, Value = parameter.Value });
            }
            Submit(context => context.TaskSchedules.InsertOnSubmit(schedule));
            return schedule;
        }

        /// <summary>A controller as Web API gives it an action, its caller signed in with the given claims.</summary>
        protected static T Controller<T>(T controller, DalrafenOAuthTokenType? tokenType = null, string externalId = null) where T : ApiController
        {
            controller.Configuration = new HttpConfiguration();
            controller.Request = new HttpRequestMessage(HttpMethod.Get, "http://127.0.0.1/CentralServerWebServices/REST/");
            // The configuration is attached to both the controller and its request message.
            controller.Request.SetConfiguration(controller.Configuration);
            // Without a token type no principal is set, and the controller keeps its default one.
            if (tokenType.HasValue)
            {
                var identity = new ClaimsIdentity("Token");
                identity.AddClaim(new Claim(AuthenticationFilterAttribute.TypeClaim, tokenType.Value.ToString()));
                if (externalId != null)
                {
                    identity.AddClaim(new Claim(AuthenticationFilterAttribute.ExternalIdClaim, externalId));
                }
                controller.RequestContext.Principal = new ClaimsPrincipal(identity);
            }
            return controller;
        }

        protected static void AssertLicenceRefused(Action call)
        {
            var refusal = Assert.Throws<SoapException>(call);
            // Only a SoapException whose fault code name is "InvalidLicense" passes; any other
            // exception, or none, fails the test.
            Assert.Equal("InvalidLicense", refusal.Code.Name);
        }
    }
}
