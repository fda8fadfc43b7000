using System.Collections.Generic;
using AdministratorConsole.ProjectType.SpacePlanning.Models.History;

namespace AdministratorConsole.ProjectType.SpacePlanning.Web.Model.History
{
    /// <summary>
    /// Only carries the choices for a history chart together with its summary data; the string
    /// fields are not checked against the values listed in the comments below.
    /// </summary>
    public class HistoryControlModel
    {
        //The chart type to use for history charting
        public string HistoryChartDataViewType { get; set; }
        //which kind of object - Project, Program, RoomType or Parameters?
        public string HistoryCategory { get; set; }
        //either Latest or Date (date selected by user)
        public string HistoryType { get; set; }
        //the chart history data summary for a given project, program, roomtype or parameter set
        public IEnumerable<HistoryChartSummaryModel> Data { get; set; }
    }
}
