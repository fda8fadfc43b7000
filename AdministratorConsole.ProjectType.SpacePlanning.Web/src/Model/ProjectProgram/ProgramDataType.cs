/*
 * Defines the kinds of project program data, plus the two program statuses, New and InProgress.
 */
namespace AdministratorConsole.ProjectType.SpacePlanning.Web.Model.ProjectProgram
{
    public enum ProgramDataType
    {
        Program = 0,
        RoomType = 1,
        CustomParameter = 2,

        Levels = 3,
        FunctionalAreas = 4,
        Departments = 5,
        Scenarios = 6
    }
    public enum ProgramStatusEnum
    {
        New = 1,
        InProgress = 2
    }
}
