namespace AdministratorConsole.ProjectType.SpacePlanning.Service
{
    /// <summary>
    /// How the FFE quantity found in a room compares with the quantity its room type requires.
    /// </summary>
    public enum FFEStatusEnum
    {
        Met,
        Under,
        Over,
        NotPlanned
    }
}
