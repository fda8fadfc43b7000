/*
 * Holds the settings for syncing directory users to the server and reads them from XML with
 * XmlSerializer. Load opens the file, deserializes one SynchConfigModel and closes the stream when
 * it returns.
 */
using System.Collections.Generic;
using System.DirectoryServices;
using System.IO;
using System.Xml.Serialization;

namespace DalrafenADSynch {
    /// <summary>
    /// The synch settings: the directory to read, the Dalrafen server to write to, and the rules.
    /// Kept as an XML file (see ldap/synch-config.xml).
    /// </summary>
    public class SynchConfigModel {
        public string ADServer { get; set; }
        public string Query { get; set; }
        public bool IsAnonymous { get; set; }
        public string ADUser { get; set; }
        public string ADPassword { get; set; }
        public AuthenticationTypes AuthType { get; set; }
        /// <summary>
        /// XmlSerializer builds the object with its parameterless constructor and sets only the
        /// elements it finds, so these four defaults stand when the file leaves an attribute name
        /// out.
        /// </summary>
        public string UserIdAttribute { get; set; } = "samAccountName";
        public string FirstNameAttribute { get; set; } = "givenname";
        public string LastNameAttribute { get; set; } = "sn";
        public string EmailAttribute { get; set; } = "mail";

        public string DalrafenServer { get; set; }
        public bool UseSSL { get; set; }
        public string DalrafenUser { get; set; }
        public string DalrafenPassword { get; set; }

        /// <summary>
        /// Starts as an empty list, so a file without SynchItems still gives an empty list and not
        /// null.
        /// </summary>
        public List<SynchConfigItem> SynchItems { get; set; } = new List<SynchConfigItem>();

        /// <summary>
        /// A missing file throws from File.OpenRead, and XML that does not fit the type throws
        /// InvalidOperationException from Deserialize.
        /// </summary>
        public static SynchConfigModel Load(string file) {
            using ( var stream = File.OpenRead(file) ) {
                return (SynchConfigModel)new XmlSerializer(typeof(SynchConfigModel)).Deserialize(stream);
            }
        }
    }
}
