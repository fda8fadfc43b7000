namespace DalrafenDataEditor.Models
{
    /// <summary>
    /// An editable table of a project's additional database. RelatedName is the project table it
    /// extends (DoorsAdditional extends Doors), null when there is none.
    /// </summary>
    public class DalrafenTable
    {
        public enum TableTypeEnum { Other, Room, GenericType, GenericInstance }

        public string Name { get; set; }
        public string RelatedName { get; set; }
        public Project Project { get; set; }
        public TableTypeEnum Type { get; set; }
    }
}
