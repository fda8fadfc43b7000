/*
 * Describes one named parameter input with a required flag, a default value and a list of options.
 * Its shown value is worked out once, during construction: a schedule parameter with the same name
 * wins, otherwise the default is used.
 */
using System.Collections.Generic;
using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Models.TaskController
{
    public class TaskScheduleAutocompleteViewModel
    {
        public TaskScheduleAutocompleteViewModel(string name, bool required, string defaultValue, IList<string> options)
        {
            Name = name;
            Required = required;
            DefaultValue = defaultValue;
            // With this empty list, GetSelectedValue finds no match and returns DefaultValue, so
            // this constructor always selects the default.
            ScheduleParameters = new List<TaskScheduleParameter>();
            Options = options;
            SelectedValue = GetSelectedValue();
        }

        public TaskScheduleAutocompleteViewModel(string name, bool required, IList<TaskScheduleParameter> scheduleParameters, string defaultValue, IList<string> options)
        {
            Name = name;
            Required = required;
            DefaultValue = defaultValue;
            ScheduleParameters = scheduleParameters;
            Options = options;
            // Must run after Name, DefaultValue and ScheduleParameters are set, since the lookup
            // reads all three; a null scheduleParameters list throws here when the loop enumerates
            // it.
            SelectedValue = GetSelectedValue();
        }

        public string Name { get; set; }

        public string DefaultValue { get; set; }

        public string SelectedValue { get; set; }

        public bool Required { get; set; }

        public IList<TaskScheduleParameter> ScheduleParameters { get; set; }

        public IList<string> Options { get; set; }

        public string GetSelectedValue()
        {
            // Names are compared with case-sensitive string equality and the first match wins;
            // e.g. parameters Mode=A then Mode=B with Name "Mode" give "A".
            foreach (TaskScheduleParameter scheduleParameter in ScheduleParameters)
            {
                if (scheduleParameter.Name == Name)
                {
                    return scheduleParameter.Value;
                }
            }
            return DefaultValue;
        }
    }
}
