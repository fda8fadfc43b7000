/*
 * Plain response holder adding an external identifier and two timestamps to the tenant and
 * callback strings.
 */
using System;

namespace AdministratorConsole.Core.Services
{
    public class GenericTriggerResponse
    {
        public string ExternalId { get; set; }

        public string TenantType { get; set; }

        public string TenantId { get; set; }

        public string CallBackId { get; set; }

        /// <summary>
        /// DateTime is a value type, so an unset date reads as DateTime.MinValue rather than null.
        /// </summary>
        public DateTime CreatedDate { get; set; }

        public DateTime LastFiredDate { get; set; }
    }
}
