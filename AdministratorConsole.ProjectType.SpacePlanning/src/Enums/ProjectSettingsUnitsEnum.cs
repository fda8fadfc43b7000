namespace AdministratorConsole.ProjectType.SpacePlanning.Enums
{
    /// <summary>
    /// Values of the project's "Units" setting: square feet or square metres.
    /// </summary>
    public enum ProjectSettingsUnitsEnum
    {
        Imperial,
        Metric
    }
}
