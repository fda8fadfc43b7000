namespace AdministratorConsole.ProjectType.SpacePlanning.Service
{
    /// <summary>The element a custom parameter belongs to, as named by SpaceProgramParameterCategory.Name.</summary>
    public enum CustomParameterCategoryEnum { RoomType, Requirement, Program, ROOMREQUIREMENT }
}
