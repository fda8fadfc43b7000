namespace AdministratorConsole.Core.Models.DB.Reporting
{
    /// <summary>
    /// One row per furniture instance exported from a model (the project database's Furniture table); columns without a property
    /// here go to DynamicProperties.
    /// </summary>
    public class Furniture : RevitElementInstance
    {
        public string Host { get; set; }
        public double? Offset { get; set; }
    }
}
