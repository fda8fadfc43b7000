/*
 * Holds a local server's health packages, its diagnostics and the chart definitions, and turns
 * them into chart points. GetChartValues walks the packages oldest first and finds the named
 * chart's diagnostic in each. It then keeps the newest 150 points.
 */
using AdministratorConsole.Models.Shared.MenuNavigation;
using AdministratorConsole.Core.Models.DB;
using System.Collections.Generic;
using System.Linq;

namespace AdministratorConsole.Models.ServerController
{
        #region Public Classes

    public class ServerHealthViewModel
    {
        #region Public Constructors

        public ServerHealthViewModel()
        {
            DiagnosticCharts = new List<DiagnosticChart>();
            ServerHealthPackages = new List<ServerHealthPackage>();
            ServerDiagnostics = new List<ServerDiagnostic>();
        }

        #endregion Public Constructors

        #region Public Properties

        public LocalServer SelectedLocalServer { get; set; }
        public IList<DiagnosticChart> DiagnosticCharts { get; set; }
        public IList<ServerHealthPackage> ServerHealthPackages { get; set; }
        public IList<ServerDiagnostic> ServerDiagnostics { get; set; }
        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// Each point takes its date from its health package and its value from that package's
        /// diagnostic, converted to float.
        /// </summary>
        public List<DiagnosticPlotPoint> GetChartValues(string chartName)
        {
            var results = new List<DiagnosticPlotPoint>();

            foreach (var healthPackage in ServerHealthPackages.OrderBy(hp => hp.DateCreated))
            {
                // Names match after trimming and lower casing both sides, so a chart named " CPU "
                // matches a diagnostic named cpu. Only the first match per package is used, and a
                // package with no match adds no point.
                var diagnostics = ServerDiagnostics
                    .Where(sd => sd.ServerHealthPackageId == healthPackage.Id && sd.Name.Trim().ToLower() == chartName.Trim().ToLower()).ToList();
                if (diagnostics.Count > 0)
                {
                    results.Add(new DiagnosticPlotPoint(chartName, healthPackage.DateCreated, (float)diagnostics[0].Value));
                }
            }

            // The result is newest first and capped at 150 points. With 200 matching packages, the
            // 50 oldest are dropped.
            return results.OrderByDescending(pp => pp.DateRecorded).Take(150).ToList();
        }

        #endregion Public Methods
    }

    #endregion Public Classes
}
