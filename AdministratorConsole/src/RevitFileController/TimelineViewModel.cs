/*
 * Extends the shared page state with a file path and name, SLOGFilePath, a start and end time, and
 * the timeline groups and items. No constructor initializes the two lists, so they stay null until
 * they are assigned.
 */
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Models.Shared;
using System;
using System.Collections.Generic;
using System.Web;

namespace AdministratorConsole.Models.RevitFileController
{
    public class TimelineViewModel : RevitFileControllerViewModel
    {
        public string FilePath { get; set; }
        public string FileName { get; set; }
        public string SLOGFilePath { get; set; }
        public DateTime start { get; set; }
        public DateTime end { get; set; }
        public List<TimelineGroupViewModel> timelineGroupViewModels { get; set; }
        public List<TimelineItemViewModel> timelineItemViewModels { get; set; }
    }
}
