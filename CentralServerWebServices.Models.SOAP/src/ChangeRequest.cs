/*
 * Describes one change request on a model element: the parameter it would change, from which value
 * to which, its status, and the name and email of whoever asked for it.
 */
using System;
using System.Collections.Generic;

namespace CentralServerWebServices.Models.SOAP
{
    /// <summary>
    /// An active model change request, with its requester.
    /// </summary>
    [Serializable]
    public class ChangeRequest
    {
        public string Id { get; set; }
        public string GroupId { get; set; }
        public string RoomUniqueId { get; set; }
        public string ProjectName { get; set; }
        public string ElementName { get; set; }
        public string Category { get; set; }
        public string ChangeType { get; set; }
        public string UniqueId { get; set; }
        public string ParameterName { get; set; }
        public string FromValue { get; set; }
        public string ToValue { get; set; }
        public string Comment { get; set; }
        public string Status { get; set; }
        public string ModelName { get; set; }
        public string Email { get; set; }
        public string Firstname { get; set; }
        public string Lastname { get; set; }
        /// <summary>
        /// Left unset, this keeps DateTime's default, the minimum date, not the time of the
        /// request.
        /// </summary>
        public DateTime DateRequested { get; set; }
    }
}
