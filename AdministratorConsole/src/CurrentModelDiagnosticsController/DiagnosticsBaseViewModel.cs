/*
 * Base view model that carries only the shared menu navigation model.
 */
namespace AdministratorConsole.Models.CurrentModelDiagnosticsController
{
    public class DiagnosticsBaseViewModel
    {
        public Shared.MenuNavigation.MenuNavigationModel MenuNavigationModel { get; set; }
    }
}
