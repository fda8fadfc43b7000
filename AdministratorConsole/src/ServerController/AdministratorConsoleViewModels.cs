/*
 * View models for the server controller pages of the administrator console, mostly property bags
 * that a controller fills and a view reads, many carrying a MenuNavigationModel for the page menu.
 * Several wrap a collection and either filter it or pass it into a smaller grid or list view model
 * for a partial view. Several constructors start their collections empty, so views can enumerate
 * them without null checks. IndexViewModel also does work of its own: it trims RSS notifications
 * to the newest five and renders memory usage as a pie chart inlined as a base64 data URI string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AdministratorConsole.Core.Globals;
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Core.Services;
using AdministratorConsole.Core.Helpers;
using AdministratorConsole.Core.Models;
using AdministratorConsole.Models.ServerController;
using AdministratorConsole.Models.Shared.MenuNavigation;
using AdministratorConsole.Models.ServerController.Partials;
using System.Web.UI.WebControls;
using System.Drawing;
using System.IO;
using System.ComponentModel.DataAnnotations;
using System.Web.Mvc;
using TaskActionAPI;
using CentralServerWebservices.Helpers;

namespace AdministratorConsole.Models.ServerController
{
    /// <summary>
    /// Pairs a SystemSetting message with the action, controller, title, view path and order needed
    /// to show it.
    /// </summary>
    public class CustomMessageViewModel
    {
        public string Action { get; set; }
        public string Controller { get; set; }

        public string Title { get; set; }

        public string ViewFullPath { get; set; }

        public int Order { get; set; }

        public SystemSetting Message { get; set; }
    }
    
    public class SampleItem
    {
        /// <summary>
        /// Value always keeps the raw name; only the exact, case-sensitive string "BIM360" gets a
        /// different DisplayName, "BIM 360/ACC", and every other name, null included, is shown as
        /// it is.
        /// </summary>
        public SampleItem(string sampleName)
        {
            Value = sampleName;
            if (sampleName == "BIM360")
                DisplayName = "BIM 360/ACC";
            else
                DisplayName = sampleName;
        }

        public string DisplayName { get; set; }
        public string Value { get; set; }
    }

    public class OfficeUserFormModel
    {
        public int OfficeId { get; set; }

        public List<SelectListItem> Users { get; set; }

        /// <summary>
        /// The value is a nullable int so that a form posted with no user chosen binds as null
        /// rather than 0, which lets the Required attribute flag it in model validation.
        /// </summary>
        [Required]
        public int? SelectedUserId { get; set; }
    }

    public class OfficesViewModel
    {
        public List<OfficeModel> Offices { get; set; }

        public MenuNavigationModel MenuNavigationModel { get; set; }
    }

    public class ProjectParameterSettingsViewModel
    {
        public int Id { get; set; }
        public string ParameterName { get; set; }
        public bool IsRequired { get; set; }
        public string DefaultValue { get; set; }
        public bool IsStandard { get; set; } 
    }

    public class OfficeModel
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public int ProjectCount { get; set; }

        public int TaskServerCount { get; set; }

        public List<OfficeUserModel> Users { get; set; }
    }

    public class OfficeUserModel
    {
        public int AssignedId { get; set; }

        public int Id { get; set; }

        public string UserName { get; set; }
    }

    public class PaperSizesViewModel
    {
        public PaperSizesViewModel()
        {
            // Starts empty so a view model with no paper sizes still yields an empty grid.
            PaperSizes = new List<PaperSize>();
        }
        public IList<PaperSize> PaperSizes { get; set; }
        public MenuNavigationModel MenuNavigationModel { get; set; }

        public PaperSizesGridViewModel GetPaperSizesGridViewModel()
        {
            return new PaperSizesGridViewModel(PaperSizes);
        }
    }
    public class ProjectPluginSettingsViewModel
    {
        public ProjectPluginSettingsViewModel()
        {
            ProjectPluginSettings = new List<ProjectPluginSetting>();
            ProjectPluginSettingValues = new List<ProjectPluginSettingValue>();
        }

        public IList<string> ProjectPluginSettingTemplateTypes { get; set; }
        public IList<ProjectPluginSetting> ProjectPluginSettings { get; set; }
        public IList<AssignedProjectPluginSetting> AssignedProjectPluginSettings { get; set; }
        public IList<ProjectPluginSettingValue> ProjectPluginSettingValues { get; set; }
        public MenuNavigationModel MenuNavigationModel { get; set; }

        public IList<ProjectPluginSetting> GetProjectPluginSettings(string type, bool isDefault)
        {
            // Type is matched case-insensitively and IsDefault exactly, and the result is a new
            // list sorted by Name, empty when nothing matches.
            return this.ProjectPluginSettings.Where(pps => pps.Type.Equals(type, StringComparison.OrdinalIgnoreCase) && (pps.IsDefault == isDefault)).OrderBy(pps => pps.Name).ToList();
        }

        public IList<ProjectPluginSettingValue> GetProjectPluginSettingValues(int projectPluginSettingId)
        {
            // Returns the values of one setting in SequenceNo order, or an empty list if it has
            // none.
            return this.ProjectPluginSettingValues.Where(ppsv => ppsv.ProjectPluginSettingId == projectPluginSettingId).OrderBy(ppsv => ppsv.SequenceNo).ToList();
        }

        /// <summary>
        /// AssignedProjectPluginSettings is not set by the constructor, so it must be assigned
        /// before this or the two methods below are called.
        /// </summary>
        public bool GetIsAssignedToProject(int projectPluginSettingId)
        {
            return this.AssignedProjectPluginSettings.Any(apps => apps.ProjectPluginSettingId == projectPluginSettingId);
        }

        public IList<AssignedProjectPluginSetting> GetAssignedToProjects(int projectPluginSettingId)
        {
            return this.AssignedProjectPluginSettings.Where(apps => apps.ProjectPluginSettingId == projectPluginSettingId).ToList();
        }

        /// <summary>
        /// Gives the same number as the Count of GetAssignedToProjects for the same id, without
        /// building the list.
        /// </summary>
        public int GetAssignedToProjectCount(int projectPluginSettingId)
        {
            return this.AssignedProjectPluginSettings.Where(apps => apps.ProjectPluginSettingId == projectPluginSettingId).Count();
        }
    }
    public class UntrackedModelsViewModel
    {
        public UntrackedModelsViewModel()
        {
            UntrackedServerModels = new List<UntrackedServerModel>();
        }

        public IList<UntrackedServerModel> UntrackedServerModels { get; set; }
        public MenuNavigationModel MenuNavigationModel { get; set; }

        public AllUntrackedModelsViewModel GetAllUntrackedModelsViewModel()
        {
            // The new view model is handed this instance's list reference, not a filtered subset.
            return new AllUntrackedModelsViewModel {UntrackedServerModels = this.UntrackedServerModels};
        }
    }
    public class AboutViewModel
    {
        public MenuNavigationModel MenuNavigationModel { get; set; }
    }
    public class AdvancedVPNViewModel
    {
        public string ConfigContents { get; set; }

        public string VpnSubnet { get; set; }

        public string VpnPort { get; set; }

        public MenuNavigationModel MenuNavigationModel { get; set; }
    }
    public class RestoreViewModel
    {
        public RestoreViewModel()
        {
            ServerProcesses = new List<ServerProcess>();
        }
        public RevitUser CurrentUser { get; set; }
        public LicenseType LicenseType { get; set; }
        public IList<ServerProcess> ServerProcesses { get; set; }
        public MenuNavigationModel MenuNavigationModel { get; set; }

        public RestoreListViewModel GetRestoreListViewModel()
        {
            // Passes the full process list on for the restore list partial.
            return new RestoreListViewModel{ServerProcesses = this.ServerProcesses};
        }
    }
    public class BackupsViewModel
    {
        public BackupsViewModel()
        {
            // Groups are kept ordered by their string key under the default string comparer, so
            // views list them in key order.
            GroupedBackups = new SortedDictionary<string, List<Backup>>();
        }
        public SortedDictionary<string, List<Backup>> GroupedBackups { get; set; }
        public MenuNavigationModel MenuNavigationModel { get; set; }
    }
    public class EmailSettingsViewModel
    {
        public EmailSettingsViewModel()
        {
            this.EmailSettings = new Dictionary<string, SystemSetting>();
        }
        
        public string CategoryDescription { get; set; }
        public bool IsVelbedor { get; set; }
        public Dictionary<string, SystemSetting> EmailSettings { get; set; }

        public MenuNavigationModel MenuNavigationModel { get; set; }
    }
    public class IndexViewModel
    {
        public LicenseType LicenseType { get; set; }
        
        public RevitServer CurrentRevitServer { get; set; }
        
        public IList<RSSNotification> RSSNotifications { get; set; }

        public bool CheckingForUpgrade { get; set; }

        public string UpgradeErrorMessage { get; set; }

        public string UpgradeVersion { get; set; }

        public string UpgradeHistory { get; set; }

        public bool UpgradeAvailable { get; set; }

        public string WebserviceStatus { get; set; }

        /// <summary>
        /// These three license fields have internal setters, so only code in the same assembly can
        /// set them.
        /// </summary>
        public bool IsLicensePermanent { get; internal set; }

        public int DaysUntilExpiration { get; internal set; }

        public bool ErrorCheckingLicense { get; internal set; }
        public MenuNavigationModel MenuNavigationModel { get; set; }

        public IList<RSSNotification> GetRSSNotifications()
        {
            if (RSSNotifications != null)
            {
                // Newest first by PublishDate; for example 8 notifications yield the 5 most
                // recent.
                var notifications = RSSNotifications.OrderByDescending(rssn => rssn.PublishDate).ToList();
                if (notifications.Count > 5)
                {
                    return notifications.Take(5).ToList();
                }
                return notifications;
            }
            // Returns null, not an empty list, when no notifications were loaded, so callers must
            // check for null.
            return null;
        }

        public bool CanGetMemoryInfo()
        {
            try
            {
                // A negative total, or any exception from MemoryHelper, is reported as false, so a
                // view can check this before calling BuildMemoryPieChartImageAsBaseUrl.
                if (MemoryHelper.GetTotalMemory() < 0.0d)
                {
                    return false;
                }

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Builds a two-slice pie chart of available and used memory, renders it to PNG in memory
        /// and returns it as a data URI string that can go straight into an img src.
        /// </summary>
        public string BuildMemoryPieChartImageAsBaseUrl(int width, int height)
        {
            // Get memory info
            double used = MemoryHelper.GetMemoryUsed();
            double total = MemoryHelper.GetTotalMemory();
            // Free memory is derived, so total minus free below equals used.
            double free = total - used;

            // Define chart data 
            var pieData = new List<PieData>();

            // Each slice value is the amount divided by 954 and truncated to int, while the label
            // keeps up to two decimals; for example free = 1000 gives the value 1 and the label
            // "Memory Available - 1.05gb".
            pieData.Add(new PieData((int)(free / 954d), 
                "Memory Available - " + (free / 954d).ToString("0.##") + "gb"));
            
            pieData.Add(new PieData((int)((total - free) / 954d),
                "Memory Used - " + ((total - free) / 954d).ToString("0.##") + "gb"));
            
            // Only this object's ChartData is read further on, to supply the points of the series.
            var chart = new PieChart(200, 200, pieData);

            // Create and setup chart
            var pieChart = new System.Web.UI.DataVisualization.Charting.Chart();

            pieChart.Titles.Add("Memory Usage");
            pieChart.Width = Unit.Pixel(width);
            pieChart.Height = Unit.Pixel(height);
            pieChart.Attributes.Add("align", "left");

            // Each collection gets exactly one entry here, and later steps reach it by index 0, so
            // these adds must come before any use of Series[0] or Legends[0].
            pieChart.ChartAreas.Add(new System.Web.UI.DataVisualization.Charting.ChartArea());
            pieChart.Series.Add(new System.Web.UI.DataVisualization.Charting.Series());
            pieChart.Legends.Add(new System.Web.UI.DataVisualization.Charting.Legend());
            pieChart.Legends[0].TableStyle = System.Web.UI.DataVisualization.Charting.LegendTableStyle.Auto;
            pieChart.Legends[0].Docking = System.Web.UI.DataVisualization.Charting.Docking.Bottom;

            // Setup a PieChart
            pieChart.Series[0].ChartType = System.Web.UI.DataVisualization.Charting.SeriesChartType.Pie;
            pieChart.Series[0]["PieLabelStyle"] = "Inside";
            pieChart.Series[0]["PieLabelStyle"] = "Disabled";

            // The series is drawn with a diagonal gradient toward light gray and a soft-edged pie
            // style.
            pieChart.Series[0].BackGradientStyle = System.Web.UI.DataVisualization.Charting.GradientStyle.DiagonalLeft;
            pieChart.Series[0].BackSecondaryColor = System.Drawing.Color.LightGray;
            pieChart.Series[0]["PieLineColor"] = "Black";
            pieChart.Series[0]["PieDrawingStyle"] = "SoftEdge";

            // Add chart data
            foreach (PieData item in chart.ChartData)
            {
                // Each PieData becomes one point with its text as the axis label and one Y value,
                // added in ChartData order, so available memory comes first.
                var pointCollection = pieChart.Series[0].Points;
                var point = new System.Web.UI.DataVisualization.Charting.DataPoint();
                point.AxisLabel = item.Label;
                point.YValues = new Double[] { item.Value };
                pointCollection.Add(point);
            }

            // Create an empty bitmap and assign it to a new instance of class Graphics
            Bitmap bitMap = new Bitmap(400, 300);
            Graphics g = Graphics.FromImage(bitMap);

            // Save the chart to memory as PNG
            var BarCharactMemoryStream = new MemoryStream();
            // The chart is rendered into the memory stream here, using the settings made above.
            pieChart.SaveImage(BarCharactMemoryStream, System.Web.UI.DataVisualization.Charting.ChartImageFormat.Png);

            pieChart.TextAntiAliasingQuality = System.Web.UI.DataVisualization.Charting.TextAntiAliasingQuality.SystemDefault;
            // ToArray copies the whole buffer whatever the stream position, so no rewind is needed
            // before encoding.
            var base64 = Convert.ToBase64String(BarCharactMemoryStream.ToArray());
            var imgSrc = String.Format("data:image/gif;base64,{0}", base64);

            // Clean up bitmap
            g.Dispose();
            bitMap.Dispose();

            return imgSrc;
        }
    }
    public class LocalCertificatesViewModel
    {
        public LocalCertificatesViewModel()
        {
            // Starts as an empty array so a page with no issued certificates can still iterate it.
            IssuedCertificates = new LocalCertificate[] {};
        }
        public LocalCertificate[] IssuedCertificates { get; set; }
        public Certificate NewCertificate { get; set; }
        public MenuNavigationModel MenuNavigationModel { get; set; }
    }
}
