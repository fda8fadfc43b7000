using System;

namespace AdministratorConsole.Core.Models.DB
{
    /// <summary>
    /// A run of a task schedule that is expected but has not happened yet, for the timeline.
    /// CreateDate, StartDate and EndDate are minutes from the selected day's midnight; a StartDate
    /// of -1 means no start is expected.
    /// </summary>
    public class EstimatedTask
    {
        public Int32? Id { get; set; }

        public String Name { get; set; }

        public String Target { get; set; }

        public Int32 CreateDate { get; set; }

        public Int32 StartDate { get; set; }

        public Int32 EndDate { get; set; }

        public Int32? ProjectId { get; set; }

        public String Project { get; set; }

        public Int32? DefinitionId { get; set; }

        public String TaskTypeName { get; set; }

        public String TaskProcessor { get; set; }

        public Boolean IsCurrentlyRunning { get; set; }

        public Boolean IsError { get; set; }
    }
}
