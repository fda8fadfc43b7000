/*
 * Entity for SpaceProgramRoomType rows, marked IImport and owned by a project through ProjectId.
 */
namespace AdministratorConsole.ProjectType.SpacePlanning.Entities
{
    [Dapper.Contrib.Extensions.Table("SpaceProgramRoomType")]
    public class RoomType : BaseEntity, IImport
    {
        public string ExternalId { get; set; }
        public string Name { get; set; }
        public int ProjectId { get; set; }
        /// <summary>
        /// Write(false) means ProjectExternalId holds data only when a query selects it and is
        /// never written back.
        /// </summary>
        [Dapper.Contrib.Extensions.Write(false)]
        public string ProjectExternalId { get; set; }
        public decimal Area { get; set; }
        public decimal GrossFactor { get; set; }
        public int Occupancy { get; set; }
        public string Code { get; set; }
    }
}
