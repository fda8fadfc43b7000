/*
 * Data shapes for the HTTP email service: a model of settings read from the database, the JSON
 * body posted to send a message with its recipient entries, and the health response RestSharp
 * deserializes.
 */
using System.Collections.Generic;

namespace Telsavia.Tasks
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
        /// Created up front so SendVelbedorMail can add recipients without creating a list first.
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

    /// <summary>
    /// Only Status is read when judging health; Checks is carried but not inspected.
    /// </summary>
    public class VelbedorEmailHealthCheck
    {
        public string Status { get; set; }
        public List<IndividualHealthCheck> Checks { get; set; }
        public VelbedorEmailHealthCheck()
        {
            // Keeps Checks non-null even when the response omits it.
            Checks = new List<IndividualHealthCheck>();
        }

    }
}
