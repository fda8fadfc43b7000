/*
 * Plain form data: a main office with its name, the offices that can be picked, a chosen office id
 * and a minutes threshold.
 */
using System.Collections.Generic;
using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Models.TaskController.Partials
{
    public class AddFallbackFormModel
    {
        public string MainOfficeName { get; set; }
        public int MainOffice { get; set; }
        public List<Office> AvailableOffices { get; set; }

        public int OfficeId { get; set; }

        public int MinutesThreshold { get; set; }
    }
}
