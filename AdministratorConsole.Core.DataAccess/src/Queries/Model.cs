using System;

namespace AdministratorConsole.Core.Models.DB
{
    /// <summary>
    /// A model of a project database with the time its data was last exported there.
    /// </summary>
    public class Model
    {
        public int Id { get; set; }
        public DateTime? LastExported { get; set; }
    }
}
