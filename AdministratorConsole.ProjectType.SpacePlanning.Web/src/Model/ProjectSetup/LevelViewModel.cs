/*
 * Level id and name used to pick a level from lists.
 */
namespace AdministratorConsole.ProjectType.SpacePlanning.Web.Model.ProjectSetup
{
    public class LevelViewModel
    {
        public int LevelId { get; set; }
        public string Name { get; set; }
    }
}
