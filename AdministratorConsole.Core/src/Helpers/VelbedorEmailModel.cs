/*
 * Data shapes for an email service with no logic of their own. VelbedorEmailModel holds settings:
 * sender, recipients as one string, a base URL and resource paths for sending and for health.
 * VelbedorEmailRequest holds a message's subject, body, flags and recipients as separate name and
 * address pairs. VelbedorEmailHealthCheck pairs an overall status with named individual checks.
 */
using System.Collections.Generic;

namespace AdministratorConsole.Core.Helpers
{
    public class VelbedorEmailModel
    {
        public string SourceApplication { get; set; }
        public bool IsHtmlContent { get; set; }
        public bool IsUrgent { get; set; }
        public string FromAddress { get; set; }
        public string Recipients { get; set; }
        public string BaseUrl { get; set; }
        public string SendEmailResource { get; set; }
        public string HealthResource { get; set; }
    }

    public class VelbedorEmailRequest
    {
        public string SourceApplication { get; set; }
        public bool IsHtmlContent { get; set; }
        public bool IsUrgent { get; set; }
        public string BodyContent { get; set; }
        public string Subject { get; set; }
        /// <summary>
        /// Starts as an empty list so recipients can be added without a null check, though the
        /// setter can still replace it with null.
        /// </summary>
        public List<VelbedorEmailRecipient> Recipients { get; set; } = new List<VelbedorEmailRecipient>();
    }

    public class VelbedorEmailRecipient
    {
        public string Name { get; set; }
        public string EmailAddress { get; set; }
    }

    public class IndividualHealthCheck
    {
        public string Name { get; set; }
        public string Status { get; set; }
        public string Description { get; set; }
    }

    public class VelbedorEmailHealthCheck
    {
        public string Status { get; set; }
        public List<IndividualHealthCheck> Checks { get; set; }

        /// <summary>
        /// Fills Checks with an empty list so a new instance never starts with it null.
        /// </summary>
        public VelbedorEmailHealthCheck()
        {
            Checks = new List<IndividualHealthCheck>();
        }
    }
}
