/*
 * One file filter rule of a project: the text to match, its filter type, and whether it includes
 * or excludes.
 */
using System;
using System.Collections.Generic;

namespace CentralServerWebServices.Models.SOAP
{
    /// <summary>
    /// A project's file filter.
    /// </summary>
    [Serializable]
    public class ProjectFilter
    {
        public string ExternalId { get; set; }
        public string ProjectId { get; set; }
        public bool Include { get; set; }
        public string FilterType { get; set; }
        public string Text { get; set; }
    }
}
