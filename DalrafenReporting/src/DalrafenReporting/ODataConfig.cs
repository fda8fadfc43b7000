/*
 * Builds the OData models and routes for the reporting service. One convention-built EDM model of
 * project reporting entity sets is served under {accessKey}/project, a smaller one with the two
 * metric summary sets under {accessKey}/metrics, and one with three admin sets under
 * {accessKey}/admin. Space-programming sets join the project model only when a license check
 * passes at registration time. It also maps attribute routes, hooks process-wide exception events
 * that log through log4net, and enables select, expand, filter, orderby, count and unlimited top.
 * Global calls Register inside GlobalConfiguration.Configure, before WebApiConfig.Register.
 */
using AdministratorConsole.Core.Helpers;
using log4net;
using Microsoft.AspNet.OData.Builder;
using Microsoft.AspNet.OData.Extensions;
using System;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Web.Http;

namespace DalrafenReporting
{
	public class ODataConfig
	{
		private static readonly ILog _Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		/// <summary>
		/// Intended to run once per application domain: each call attaches the two exception
		/// handlers again and maps the same route names, which the route collection rejects as
		/// duplicates.
		/// </summary>
		public static void Register(HttpConfiguration config)
		{
			_Log.Info("========================");
			_Log.Info("Registering OData for Dalrafen Reporting: " + Assembly.GetExecutingAssembly().FullName);

			// The handlers attach to the whole AppDomain rather than to OData requests alone, so
			// they see exceptions from any code in the process.
			AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
			// First-chance events fire for every thrown exception, including those caught later,
			// such as the JSON parse failures handled in ExternalKey; each one is logged at Info.
			AppDomain.CurrentDomain.FirstChanceException += CurrentDomain_FirstChanceException;

			// Maps routes declared by attributes on controllers, alongside the conventional and
			// OData routes registered below.
			config.MapHttpAttributeRoutes();

			// Register the OData route
			var builder = new ODataConventionModelBuilder();
			// Each EntitySet call names a set in the project model. The name becomes the URL
			// segment after {accessKey}/project/ and, by OData routing convention, selects the
			// controller with that name plus the Controller suffix.
			builder.EntitySet<AdministratorConsole.Core.Models.DB.Reporting.RevitModel>("RevitModels");
			builder.EntitySet<AdministratorConsole.Core.Models.DB.Reporting.Level>("Levels");
			builder.EntitySet<AdministratorConsole.Core.Models.DB.Reporting.Phase>("Phases");
			builder.EntitySet<AdministratorConsole.Core.Models.DB.Reporting.Room>("Rooms");
			builder.EntitySet<AdministratorConsole.Core.Models.DB.Reporting.Space>("Spaces");
			builder.EntitySet<AdministratorConsole.Core.Models.DB.Reporting.Area>("Areas");
			builder.EntitySet<AdministratorConsole.Core.Models.DB.Reporting.AreaScheme>("AreaSchemes");
			builder.EntitySet<AdministratorConsole.Core.Models.DB.Reporting.Sheet>("Sheets");
			builder.EntitySet<AdministratorConsole.Core.Models.DB.Reporting.ODataTable>("ProjectTables");
			// Reports and ProjectQuery expose the same ODataReport type as two separate sets, each
			// served by its own controller.
			builder.EntitySet<AdministratorConsole.Core.Models.DB.Reporting.ODataReport>("Reports");
			builder.EntitySet<AdministratorConsole.Core.Models.DB.Reporting.ODataReport>("ProjectQuery");
			// These two metric summary sets are also placed in the separate metrics model below,
			// so they are reachable under both the project and metrics prefixes.
			builder.EntitySet<AdministratorConsole.Core.Models.DB.Reporting.ModelMetricSummary>("ModelMetricSummaries");
			builder.EntitySet<AdministratorConsole.Core.Models.DB.Reporting.FirmMetricGuidanceSummary>("FirmMetricGuidanceSummaries");
			builder.EntitySet<AdministratorConsole.Core.Models.DB.Reporting.Furniture>("Furniture");
			builder.EntitySet<AdministratorConsole.Core.Models.DB.Reporting.FurnitureTypes>("FurnitureTypes");
			builder.EntitySet<AdministratorConsole.Core.Models.DB.Reporting.AirTerminals>("AirTerminals");
			builder.EntitySet<AdministratorConsole.Core.Models.DB.Reporting.AirTerminalTypes>("AirTerminalTypes");
			builder.EntitySet<AdministratorConsole.Core.Models.DB.Reporting.SheetRevisions>("SheetRevisions");
			builder.EntitySet<AdministratorConsole.Core.Models.DB.Reporting.Revisions>("Revisions");
			builder.EntitySet<AdministratorConsole.Core.Models.DB.Reporting.RevisionClouds>("RevisionClouds");
			builder.EntitySet<AdministratorConsole.Core.Models.DB.Reporting.Views>("Views");
			builder.EntitySet<AdministratorConsole.Core.Models.DB.Reporting.CableTrays>("CableTrays");
			builder.EntitySet<AdministratorConsole.Core.Models.DB.Reporting.CableTrayTypes>("CableTrayTypes");
			builder.EntitySet<AdministratorConsole.Core.Models.DB.Reporting.CADLinkInstances>("CADLinkInstances");
			builder.EntitySet<AdministratorConsole.Core.Models.DB.Reporting.CADLinkTypes>("CADLinkTypes");
			builder.EntitySet<AdministratorConsole.Core.Models.DB.Reporting.DesignOptions>("DesignOptions");
			builder.EntitySet<AdministratorConsole.Core.Models.DB.Reporting.DesignOptionSets>("DesignOptionSets");
			builder.EntitySet<AdministratorConsole.Core.Models.DB.Reporting.Doors>("Doors");
			builder.EntitySet<AdministratorConsole.Core.Models.DB.Reporting.DoorTypes>("DoorTypes");
			builder.EntitySet<AdministratorConsole.Core.Models.DB.Reporting.DoorWall>("DoorWall");
			builder.EntitySet<AdministratorConsole.Core.Models.DB.Reporting.GlobalParameters>("GlobalParameters");
			builder.EntitySet<AdministratorConsole.Core.Models.DB.Reporting.MechanicalEquipment>("MechanicalEquipment");
			builder.EntitySet<AdministratorConsole.Core.Models.DB.Reporting.MechanicalEquipmentTypes>("MechanicalEquipmentTypes");
			builder.EntitySet<AdministratorConsole.Core.Models.DB.Reporting.PlumbingFixtures>("PlumbingFixtures");
			builder.EntitySet<AdministratorConsole.Core.Models.DB.Reporting.PlumbingFixtureTypes>("PlumbingFixtureTypes");
			builder.EntitySet<AdministratorConsole.Core.Models.DB.Reporting.ProjectInformation>("ProjectInformation");
			builder.EntitySet<AdministratorConsole.Core.Models.DB.Reporting.RevitWarnings>("RevitWarnings");
			builder.EntitySet<AdministratorConsole.Core.Models.DB.Reporting.Categories>("Categories");
			builder.EntitySet<AdministratorConsole.Core.Models.DB.Reporting.Ducts>("Ducts");
			builder.EntitySet<AdministratorConsole.Core.Models.DB.Reporting.DuctTypes>("DuctTypes");
			builder.EntitySet<AdministratorConsole.Core.Models.DB.Reporting.DuctSystems>("DuctSystems");
			builder.EntitySet<AdministratorConsole.Core.Models.DB.Reporting.KeySchedules>("KeySchedules");
			builder.EntitySet<AdministratorConsole.Core.Models.DB.Reporting.KeyScheduleKeys>("KeyScheduleKeys");
			builder.EntitySet<AdministratorConsole.Core.Models.DB.Reporting.Mass>("Mass");
			builder.EntitySet<AdministratorConsole.Core.Models.DB.Reporting.MassTypes>("MassTypes");
			builder.EntitySet<AdministratorConsole.Core.Models.DB.Reporting.Materials>("Materials");
			builder.EntitySet<AdministratorConsole.Core.Models.DB.Reporting.MaterialQuantities>("MaterialQuantities");
			builder.EntitySet<AdministratorConsole.Core.Models.DB.Reporting.ElectricalEquipment>("ElectricalEquipment");
			builder.EntitySet<AdministratorConsole.Core.Models.DB.Reporting.ElectricalEquipmentTypes>("ElectricalEquipmentTypes");
			builder.EntitySet<AdministratorConsole.Core.Models.DB.Reporting.Family>("Family");
			builder.EntitySet<AdministratorConsole.Core.Models.DB.Reporting.FamilyInstance>("FamilyInstance");
			builder.EntitySet<AdministratorConsole.Core.Models.DB.Reporting.FamilyType>("FamilyType");
			builder.EntitySet<AdministratorConsole.Core.Models.DB.Reporting.Floors>("Floors");
			builder.EntitySet<AdministratorConsole.Core.Models.DB.Reporting.FloorTypes>("FloorTypes");
			builder.EntitySet<AdministratorConsole.Core.Models.DB.Reporting.PipeMaterialTypes>("PipeMaterialTypes");
			builder.EntitySet<AdministratorConsole.Core.Models.DB.Reporting.Pipes>("Pipes");
			builder.EntitySet<AdministratorConsole.Core.Models.DB.Reporting.PipeTypes>("PipeTypes");
			builder.EntitySet<AdministratorConsole.Core.Models.DB.Reporting.PipingSystems>("PipingSystems");
			builder.EntitySet<AdministratorConsole.Core.Models.DB.Reporting.ProjectDBFieldData>("ProjectDBFieldData");
			builder.EntitySet<AdministratorConsole.Core.Models.DB.Reporting.RVTLinks>("RVTLinks");
			builder.EntitySet<AdministratorConsole.Core.Models.DB.Reporting.RVTLinkTypes>("RVTLinkTypes");
			builder.EntitySet<AdministratorConsole.Core.Models.DB.Reporting.StructuralColumns>("StructuralColumns");
			builder.EntitySet<AdministratorConsole.Core.Models.DB.Reporting.StructuralColumnTypes>("StructuralColumnTypes");
			builder.EntitySet<AdministratorConsole.Core.Models.DB.Reporting.StructuralFoundations>("StructuralFoundations");
			builder.EntitySet<AdministratorConsole.Core.Models.DB.Reporting.StructuralFoundationTypes>("StructuralFoundationTypes");
			builder.EntitySet<AdministratorConsole.Core.Models.DB.Reporting.StructuralFraming>("StructuralFraming");
			builder.EntitySet<AdministratorConsole.Core.Models.DB.Reporting.StructuralFramingTypes>("StructuralFramingTypes");
			builder.EntitySet<AdministratorConsole.Core.Models.DB.Reporting.Walls>("Walls");
			builder.EntitySet<AdministratorConsole.Core.Models.DB.Reporting.WallTypes>("WallTypes");

			// The license is checked only here, while the model is built at start-up. A license
			// gained or lost later leaves the model unchanged until the application restarts.
			if (LicensingHelper.UserLicenseAvailable("DalrafenSpaceProgramming"))
			{
				_Log.Info("Adding Space Programming Tables...");

				builder.EntitySet<AdministratorConsole.Core.Models.DB.Reporting.SpaceProgRoomType>("SpaceProgrammingRoomTypes");
				builder.EntitySet<AdministratorConsole.Core.Models.DB.Reporting.SpaceProgLevel>("SpaceProgrammingLevels");
				builder.EntitySet<AdministratorConsole.Core.Models.DB.Reporting.SpaceProgDepartment>("SpaceProgrammingDepartments");
				builder.EntitySet<AdministratorConsole.Core.Models.DB.Reporting.SpaceProgFunctionalArea>("SpaceProgrammingFunctionalArea");
				builder.EntitySet<AdministratorConsole.Core.Models.DB.Reporting.SpaceProgScenario>("SpaceProgrammingScenarios");
				builder.EntitySet<AdministratorConsole.Core.Models.DB.Reporting.SpaceProgRequirement>("SpaceProgrammingRequirements");
				builder.EntitySet<AdministratorConsole.Core.Models.DB.Reporting.SpaceProgActual>("SpaceProgrammingActuals");
				builder.EntitySet<AdministratorConsole.Core.Models.DB.Reporting.SpaceProgFFERequirement>("SpaceProgrammingFFERequirement");
				builder.EntitySet<AdministratorConsole.Core.Models.DB.Reporting.SpaceProgReqHistory>("SpaceProgrammingRequirementHistory");
				builder.EntitySet<AdministratorConsole.Core.Models.DB.Reporting.SpaceProgActualHistory>("SpaceProgrammingActualHistory");
			}

			// A request such as /abc/project/Rooms matches this route, captures abc as the
			// accessKey route value, and is answered against this model.
			config.MapODataServiceRoute("ProjectODataRoute", "{accessKey}/project", builder.GetEdmModel());

			// A separate builder keeps the metrics model independent of the project model; its
			// route name must differ from the other two.
			var metricsBuilder = new ODataConventionModelBuilder();
			metricsBuilder.EntitySet<AdministratorConsole.Core.Models.DB.Reporting.ModelMetricSummary>("ModelMetricSummaries");
			metricsBuilder.EntitySet<AdministratorConsole.Core.Models.DB.Reporting.FirmMetricGuidanceSummary>("FirmMetricGuidanceSummaries");
			config.MapODataServiceRoute("MetricsODataRoute", "{accessKey}/metrics", metricsBuilder.GetEdmModel());

			// The admin model exposes project, task-definition and task sets under
			// {accessKey}/admin. Projects here names the admin ProjectOdata type, not a set in the
			// project model.
			var admBuilder = new ODataConventionModelBuilder();
			var ProjectOdata = admBuilder.EntitySet<AdministratorConsole.Core.Models.DB.Reporting.Admin.ProjectOdata>("Projects");
			var TaskScheduleOdata = admBuilder.EntitySet<AdministratorConsole.Core.Models.DB.Reporting.Admin.TaskScheduleOdata>("TaskDefinitions");
			var TaskOdata = admBuilder.EntitySet<AdministratorConsole.Core.Models.DB.Reporting.Admin.TaskOdata>("Tasks");
			// The prefix contains a route parameter, so every access key shares this single route.
			config.MapODataServiceRoute("AdminODataRoute", "{accessKey}/admin", admBuilder.GetEdmModel());

			// Enable OData query options in the OData route
			config.Select().Expand().Filter().OrderBy().MaxTop(null).Count();

		}

		/// <summary>
		/// Logs at Info rather than Error because a first-chance exception may still be caught. The
		/// null-conditional operator keeps a null Exception from throwing inside the handler.
		/// </summary>
		private static void CurrentDomain_FirstChanceException(object sender, FirstChanceExceptionEventArgs e)
		{
			_Log.Info("NOTE: FirstChanceException in OData: " + e.Exception?.ToString());
		}

		/// <summary>
		/// The object is first logged through ToString, then logged again through log4net's
		/// exception overload when it is an Exception.
		/// </summary>
		private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
		{
			_Log.Error("Unhandled exception in OData: " + e.ExceptionObject?.ToString());

			// ExceptionObject is typed as object, so it is type-tested before the cast.
			if (e.ExceptionObject is Exception)
			{
				var ex = e.ExceptionObject as Exception;
				_Log.Error("Error", ex);
			}
		}
	}
}
