/*
 * Carries one file's path, name, record and image strings, alongside the shared page state
 * inherited from the base view model.
 */
using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Models.RevitFileController
{
    public class ImagesViewModel : RevitFileControllerViewModel
    {
        public string FilePath { get; set; }
        public string FileName { get; set; }
        public string[] FileImages { get; set; }
        public RevitFile RevitFile { get; set; }
    }
}
