namespace AdministratorConsole.ProjectType.SpacePlanning.Entities
{
    /// <summary>
    /// The kind of Revit element an actual space was read from.
    /// </summary>
    public enum CADTypeEnum
    {
        Room,
        Space,
        Area
    }
}
