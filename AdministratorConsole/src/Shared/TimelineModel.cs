/*
 * Holds a timeline's start and end plus its groups and items. The constructor creates both lists
 * empty, so callers can add to them without null checks.
 */
using System;
using System.Collections.Generic;
using System.Web;

namespace AdministratorConsole.Models.Shared
{
    public class TimelineModel
    {
        public DateTime start { get; set; }
        public DateTime end { get; set; }
        public List<TimelineGroupViewModel> timelineGroupViewModels { get; set; }
        public List<TimelineItemViewModel> timelineItemViewModels { get; set; }

        public TimelineModel()
        {
            timelineGroupViewModels = new List<TimelineGroupViewModel>();
            timelineItemViewModels = new List<TimelineItemViewModel>();
        }
    }
}
