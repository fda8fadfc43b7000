namespace AdministratorConsole.Core.Models.DB.Reporting
{
    /// <summary>
    /// One row per global parameter of a model (the project database's GlobalParameters table); columns without a property
    /// here go to DynamicProperties.
    /// </summary>
    public class GlobalParameters : RevitElement
    {
        public string Name { get; set; }
        public string Value { get; set; }
        public string ParameterType { get; set; }
    }
}
