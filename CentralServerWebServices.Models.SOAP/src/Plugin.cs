/*
 * Describes one task plug-in of a task processor: its type and version, its configuration text,
 * and the scopes, platforms and category it declares.
 */
using System;
using System.Collections.Generic;

namespace CentralServerWebServices.Models.SOAP
{
    /// <summary>
    /// A task plug-in a task processor supports.
    /// </summary>
    [Serializable]
    public class Plugin
    {
        public string Type { get; set; }
        public string Version { get; set; }
        public string Configuration { get; set; }
        public string ConfigHeader { get; set; }
        public string Scopes { get; set; }
        public bool SupportsPostAction { get; set; }
        /// <summary>
        /// Unlike SupportsPostAction, this flag is carried as text, not as a bool.
        /// </summary>
        public string HasUserSpecificResources { get; set; }
        public string HelpURL { get; set; }
        public string Platforms { get; set; }
        public string PlatformParameters { get; set; }
        public string Category { get; set; }
    }
}
