/*
 * Entity for SpaceProgramParameter rows, each belonging to a project and a parameter category. A
 * calculated parameter carries a Formula, and HasError and Error are stored with the row.
 */
using System;

namespace AdministratorConsole.ProjectType.SpacePlanning.Entities
{
    [Dapper.Contrib.Extensions.Table("SpaceProgramParameter")]
    public class Parameter : BaseEntity
    {
        public string ExternalId { get; set; }
        public int ProjectId { get; set; }
        public int ParametersCategoryId { get; set; }
        public string Name { get; set; }
        public string DataType { get; set; }
        public string Description { get; set; }
        public string Range { get; set; }
        public int Ordinal { get; set; }

        public bool IsCalculatedParameter { get; set; }

        public string Formula { get; set; }

        public bool HasError { get; set; }

        public string Error { get; set; }

        public DateTime LastModifiedUtc { get; set; }

        /// <summary>
        /// Write(false) keeps Element and Value out of Dapper.Contrib inserts and updates, so they
        /// hold data only when a query selects them.
        /// </summary>
        [Dapper.Contrib.Extensions.Write(false)]
        public string Element { get; set; }

        [Dapper.Contrib.Extensions.Write(false)]
        public string Value { get; set; }
    }
}
