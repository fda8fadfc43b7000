using System.ComponentModel.DataAnnotations;

namespace AdministratorConsole.Core.Models.DB.Reporting
{
    /// <summary>
    /// A row of a project database's Revit-export table: keyed by the element's UniqueId, with the
    /// model it came from (ModelRefId) and its element Id in that model.
    /// </summary>
    public abstract class RevitElement : ODataModel
    {
        [Key]
        public string UniqueId { get; set; }

        public int? ModelRefId { get; set; }

        public long? Id { get; set; }
    }

    /// <summary>An element placed in a model: its type (by UniqueId), phases, design option, level and marks.</summary>
    public abstract class RevitElementInstance : RevitElement
    {
        public string TypeId { get; set; }
        public string PhaseCreated { get; set; }
        public string PhaseDemolished { get; set; }
        public string DesignOption { get; set; }
        public string Level { get; set; }
        public string Comments { get; set; }
        public string Mark { get; set; }
    }

    /// <summary>A family type of a model with its identity data.</summary>
    public abstract class RevitElementType : RevitElement
    {
        public string FamilyName { get; set; }
        public string TypeName { get; set; }
        public string TypeMark { get; set; }
        public string Keynote { get; set; }
        public string Model { get; set; }
        public string Manufacturer { get; set; }
        public string TypeComments { get; set; }
        public string URL { get; set; }
        public string Description { get; set; }
        public string AssemblyCode { get; set; }
        public double? Cost { get; set; }
    }
}
