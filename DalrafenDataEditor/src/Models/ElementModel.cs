namespace DalrafenDataEditor.Models
{
    /// <summary>
    /// A model that rows of an additional table refer to by the "ModelRefId:" prefix of their
    /// UniqueId, with how many rows do, whether the project database knows it (RevitModels) and
    /// whether it is one of the project's server models.
    /// </summary>
    public class ElementModel
    {
        public int ModelRefId { get; set; }
        public string ModelName { get; set; }
        public int ElementCount { get; set; }
        public bool ExistsInDatabase { get; set; }
        public bool ExistsInProject { get; set; }

        public override string ToString()
        {
            return ModelName + " (" + ModelRefId + "): " + ElementCount + " element(s)";
        }
    }
}
