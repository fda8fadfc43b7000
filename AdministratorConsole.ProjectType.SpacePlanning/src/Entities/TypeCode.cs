/*
 * Pairs a Code with a Description and inherits Id from BaseEntity.
 */
using System;

namespace AdministratorConsole.ProjectType.SpacePlanning.Entities
{
    public class TypeCode : BaseEntity
    {
        public string Code { get; set; }
        public string Description { get; set; }
    }
}
