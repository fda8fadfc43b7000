using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Xml.Linq;

namespace AdministratorConsole.Core.Models.DB
{
    /// <summary>A datasheet template to choose: its file name (Id) and the title shown (Display).</summary>
    public class DatasheetSelection
    {
        public string Id { get; set; }

        public string Display { get; set; }
    }

    /// <summary>One room's columns as strings, by column name.</summary>
    public class RoomData : Dictionary<string, string>
    {
    }

    /// <summary>A notice of the vendor's update feed.</summary>
    public class RSSNotification
    {
        public string Subject { get; set; }

        public string Link { get; set; }

        public DateTime PublishDate { get; set; }
    }
}

namespace AdministratorConsole.Core.Services.Models
{
    /// <summary>What a report drop-down starts on: nothing, its first value, or a custom value.</summary>
    public enum DropDownStartingValue
    {
        None,
        FirstValue,
        CustomValue
    }
}

namespace AdministratorConsole.Core.Helpers
{
    /// <summary>The settings of a datasheet template, read from the ".xml" file beside its ".htm".</summary>
    public class DatasheetConfigurationData
    {
        public string Title { get; set; }

        public string Description { get; set; }
    }

    public static class DatasheetConfig
    {
        /// <summary>The configuration in the file (root element with Title/Description children), or null when there is none.</summary>
        public static DatasheetConfigurationData GenerateConfigData(string configFile)
        {
            if (!File.Exists(configFile))
            {
                return null;
            }
            var root = XDocument.Load(configFile).Root;
            return new DatasheetConfigurationData
            {
                Title = root.Element("Title")?.Value,
                Description = root.Element("Description")?.Value
            };
        }
    }

    /// <summary>What a datasheet plug-in is given: the sheet and the rows of its item.</summary>
    public class DatasheetContext
    {
        public string Category { get; set; }

        public string PrimaryTable { get; set; }

        public string Template { get; set; }

        public bool Instance { get; set; }

        public DataRow DataRowContext { get; set; }

        public DataRow AdditionalContext { get; set; }
    }
}
