/*
 * Plain holder of four strings for a model target: name, external identifier, guid and model type.
 */
namespace AdministratorConsole.Core.Services
{
    public class TaskModelTarget
    {
        public string Name { get; set; }
        public string ExternalId { get; set; }
        /// <summary>
        /// Held as a string rather than System.Guid, so its format is not checked here.
        /// </summary>
        public string Guid { get; set; }
        public string ModelType { get; set; }
    }
}
