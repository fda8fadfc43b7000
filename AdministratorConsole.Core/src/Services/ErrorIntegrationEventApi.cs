/*
 * Plain error holder with an integer status code, a message and a list of validation error
 * strings.
 */
using System.Collections.Generic;

namespace AdministratorConsole.Core.Services
{
    public class ErrorIntegrationEventApi
    {
        public int StatusCode { get; set; }

        public string Message { get; set; }

        /// <summary>
        /// Not initialised, so it stays null until a caller assigns a list.
        /// </summary>
        public List<string> ValidationErrors { get; set; }
    }
}
