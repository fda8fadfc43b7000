/*
 * Describes one user: its numeric and internal and external ids, names, email, Revit user name,
 * Active Directory link, disabled state and global roles.
 */
using System;
using System.Collections.Generic;

namespace CentralServerWebServices.Models.SOAP
{
    /// <summary>
    /// A Dalrafen user and its global roles.
    /// </summary>
    [Serializable]
    public class WebUser
    {
        public int Id { get; set; }
        public string InternalId { get; set; }
        public string ExternalId { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public string RevitUserName { get; set; }
        public bool IsActiveDirectoryUser { get; set; }
        public string ActiveDirectoryUserId { get; set; }
        public bool IsDisabled { get; set; }
        /// <summary>
        /// Starts as an empty list, so a user built without roles has none rather than null.
        /// </summary>
        public List<WebUserRole> GlobalRoles { get; set; } = new List<WebUserRole>();
    }
}
