/*
 * Splits a backslash-separated server and name string into parts; IsValid is true only when both
 * parts are non-empty.
 */
namespace AdministratorConsole.Core.Helpers
{
	// Wrapper around TaskProcess ServerName property with individual bits
	public class TaskProcessorServerNameHelper
    {
        public string Server { get; set; }
        public string Name { get; set; }

        public bool IsValid
        {
            get
            {
                return !string.IsNullOrEmpty(Server) && !string.IsNullOrEmpty(Name);
            }
        }

        public TaskProcessorServerNameHelper(string serverProcessorName)
        {
            var values = serverProcessorName.Split('\\');
            // With fewer than two parts both properties stay null; parts after the second are
            // ignored, so "a\b\c" gives Server "a" and Name "b".
            if(values.Length < 2)
            {
                return;
            }

            Server = values[0];
            Name = values[1];
        }
    }
}
