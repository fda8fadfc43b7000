/*
 * Name and value setting of a project. ProjectId, CategoryId and Category are Write(false), so
 * Dapper.Contrib writes only Name and Value. FFECatalogItemRepository reads the setting named
 * FFECatalog to choose a catalog.
 */
using AdministratorConsole.Core.Models;
using Newtonsoft.Json;

namespace AdministratorConsole.ProjectType.SpacePlanning.Entities
{
    public class ProjectSetting : BaseEntity
    {
        [Dapper.Contrib.Extensions.Write(false)]
        public int ProjectId { get; set; }
        [Dapper.Contrib.Extensions.Write(false)]
        public int CategoryId { get; set; }
        [Dapper.Contrib.Extensions.Write(false)]
        public string Category { get; set; }
        public string Name { get; set; }
        public string Value { get; set; }
    }
}
