/*
 * Turns stored task processor records into objects the REST API shows. The TaskServer constructor
 * copies the record's fields, reads its stored Environment XML through
 * TaskServerEnvironment.Deserialize, and wraps each task plug-in in a TaskPluginDefinition.
 * Serialize and Deserialize form a pair: what one writes the other reads, and empty or unreadable
 * XML comes back as an empty environment rather than an error.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using AdministratorConsole.Core.Models.DB;

namespace AdministratorConsole.Core.Models
{
    /// <summary>
    /// A task server (task processor) as the REST API shows it and takes it for a registration or
    /// an update, with the task plug-ins it runs.
    /// </summary>
    public class TaskServer
    {
        public TaskServer()
        {
        }

        /// <summary>
        /// Takes the record's Server as ServerName and its Name as ProcessorType; DalrafenVersion
        /// fills both DalrafenVersion and Version. tp and tp.TaskPlugins must not be null, since
        /// Select throws on a null source.
        /// </summary>
        public TaskServer(TaskProcessor tp)
        {
            Id = tp.Id;
            ServerName = tp.Server;
            ProcessorType = tp.Name;
            DalrafenVersion = tp.DalrafenVersion;
            Version = tp.DalrafenVersion;
            UpdateVersion = tp.UpdateVersion;
            // The reported environment is kept apart from TimeZone and OfficeId, which come from
            // the record's own columns, so the two can differ.
            Environment = TaskServerEnvironment.Deserialize(tp.Environment);
            MaxNumberOfProcesses = tp.MaxNumberOfProcesses;
            MaxMemoryConsumption = tp.MaxMemoryConsumption;
            AllowMultipleWinSessions = tp.AllowMultipleWinSessions;
            TimeZone = tp.TimeZone;
            OfficeId = tp.OfficeId;
            // A null Office link gives a null name while OfficeId can still hold a value.
            Office = tp.Office?.Name;
            Paused = tp.IsPaused;
            DateLastCheckedIn = tp.DateLastCheckedIn;
            Plugins = tp.TaskPlugins.Select(p => new TaskPluginDefinition(p)).ToList();
        }

        public int Id { get; set; }
        public string ServerName { get; set; }
        public string ProcessorType { get; set; }
        public string DalrafenVersion { get; set; }
        public string Version { get; set; }
        public string UpdateVersion { get; set; }
        /// <summary>
        /// Starts as an empty environment, so a TaskServer built by the parameterless constructor
        /// does not begin with a null Environment.
        /// </summary>
        public TaskServerEnvironment Environment { get; set; } = new TaskServerEnvironment();
        public int MaxNumberOfProcesses { get; set; }
        public long MaxMemoryConsumption { get; set; }
        public bool AllowMultipleWinSessions { get; set; }
        public string TimeZone { get; set; }
        public int? OfficeId { get; set; }
        public string Office { get; set; }
        public bool Paused { get; set; }
        public DateTime? DateLastCheckedIn { get; set; }
        /// <summary>
        /// Likewise starts empty rather than null; the record constructor replaces it with a new
        /// list.
        /// </summary>
        public List<TaskPluginDefinition> Plugins { get; set; } = new List<TaskPluginDefinition>();
    }

    /// <summary>
    /// What a task server reports of its machine at check-in, stored as the XML
    /// &lt;Environment&gt;&lt;Office/&gt;&lt;TimeZone/&gt;&lt;/Environment&gt;.
    /// </summary>
    [XmlRoot("Environment")]
    public class TaskServerEnvironment
    {
        public string Office { get; set; }
        public string TimeZone { get; set; }

        /// <summary>
        /// Writes under the Environment root; since the target is a StringWriter, the XML
        /// declaration says utf-16, and Deserialize reads that string back unchanged.
        /// </summary>
        public string Serialize()
        {
            using (var writer = new StringWriter())
            {
                new XmlSerializer(typeof(TaskServerEnvironment)).Serialize(writer, this);
                return writer.ToString();
            }
        }

        /// <summary>The environment stored as XML; empty when there is none or it is not readable.</summary>
        public static TaskServerEnvironment Deserialize(string xml)
        {
            // Null and empty strings skip parsing and fall to the empty result below.
            if (!String.IsNullOrEmpty(xml))
            {
                // XmlSerializer reports malformed XML or an unexpected root element as
                // InvalidOperationException; that is caught and the empty environment below is
                // returned instead. Other exception types still propagate.
                try
                {
                    using (var reader = new StringReader(xml))
                    {
                        return (TaskServerEnvironment)new XmlSerializer(typeof(TaskServerEnvironment)).Deserialize(reader);
                    }
                }
                catch (InvalidOperationException)
                {
                }
            }
            return new TaskServerEnvironment();
        }
    }

    /// <summary>A task plug-in of a task server.</summary>
    public class TaskPluginDefinition
    {
        public TaskPluginDefinition()
        {
        }

        /// <summary>
        /// Copies each stored plug-in field unchanged except TaskType, which becomes Type; plugin
        /// must not be null.
        /// </summary>
        public TaskPluginDefinition(TaskPlugin plugin)
        {
            Id = plugin.Id;
            DisplayName = plugin.DisplayName;
            Type = plugin.TaskType;
            Version = plugin.Version;
            Configuration = plugin.Configuration;
            ConfigHeader = plugin.ConfigHeader;
            PlatformParameters = plugin.PlatformParameters;
            Scopes = plugin.Scopes;
            HelpURL = plugin.HelpURL;
            SupportsPostAction = plugin.SupportsPostAction;
            Platforms = plugin.Platforms;
            HasUserSpecificResources = plugin.HasUserSpecificResources;
            Category = plugin.Category;
            Extensions = plugin.Extensions;
            IsSecurityAware = plugin.IsSecurityAware;
        }

        public int Id { get; set; }
        public string DisplayName { get; set; }
        public string Type { get; set; }
        public string Version { get; set; }
        public string Configuration { get; set; }
        public string ConfigHeader { get; set; }
        public string PlatformParameters { get; set; }
        public string Scopes { get; set; }
        public string HelpURL { get; set; }
        public bool SupportsPostAction { get; set; }
        public string Platforms { get; set; }
        public string HasUserSpecificResources { get; set; }
        public string Category { get; set; }
        public string Extensions { get; set; }
        public bool IsSecurityAware { get; set; }
    }
}
