using System;

namespace TaskActionAPI
{
    /// <summary>
    /// A stored OAuth token of one provider (e.g. "BIM360", "Box"), optionally tied to a project.
    /// </summary>
    public class Token
    {
        public string Name { get; set; }
        public string Provider { get; set; }
        /// <summary>The project's external id; null for a token every project may use.</summary>
        public string ProjectId { get; set; }
        public string AuthToken { get; set; }
        public string AuthenticatedBy { get; set; }
        public bool IsInvalid { get; set; }
        /// <summary>UTC expiry of AuthToken.</summary>
        public DateTime Expires { get; set; }
        /// <summary>Provider-specific extra value, e.g. the Egnyte domain.</summary>
        public string Additional { get; set; }
    }
}
