using System;

namespace AdministratorConsole.ProjectType.SpacePlanning.Models.History
{
    /// <summary>What the history chart groups by.</summary>
    public enum HistoryCategoryEnum { Levels, Departments, FunctionalAreas, RoomTypes }

    /// <summary>What the history chart counts: rooms or area.</summary>
    public enum HistoryChartDataViewTypeEnum { Total, Area }

    /// <summary>Program (requirements) or actual (modelled spaces) history.</summary>
    public enum HistoryChartTypeEnum { Program, Actual }

    /// <summary>One point of the history chart: a group's value on a day that changes were made.</summary>
    public class HistoryChartSummaryModel
    {
        public DateTime Date { get; set; }
        public string Category { get; set; }
        public decimal Value { get; set; }
    }
}
