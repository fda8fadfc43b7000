namespace AdministratorConsole.Core.Models.DB.Reporting
{
    /// <summary>
    /// One row per door with the wall that hosts it (the project database's DoorWall table); columns without a property
    /// here go to DynamicProperties.
    /// </summary>
    public class DoorWall : RevitElement
    {
        public string DoorId { get; set; }
        public string WallId { get; set; }
    }
}
