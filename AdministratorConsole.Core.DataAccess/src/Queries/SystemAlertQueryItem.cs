using System;

namespace AdministratorConsole.Core.DataAccess.Queries
{
    /// <summary>
    /// An active system alert as the dashboards list it.
    /// </summary>
    public class SystemAlertQueryItem
    {
        public int Id { get; set; }
        public int SystemAlertCategoryId { get; set; }
        public string Context { get; set; }
        public string Message { get; set; }
        public DateTime DateCreated { get; set; }
    }
}
