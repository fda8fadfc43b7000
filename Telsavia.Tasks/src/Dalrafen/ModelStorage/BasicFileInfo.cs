/*
 * Parses the binary BasicFileInfo stream of a Revit model into read-only properties, and compares
 * Revit build strings. Read consumes the stream strictly in sequence: the stream version, the
 * fixed leading fields, then the optional fields. The version gates are checked in the same order
 * as the fields appear in the data. Strings are stored as an Int32 character count followed by
 * UTF-16 characters, and GUIDs are read by GUIDValue's own deserialize.
 */
using System;
using System.IO;
using System.Text;
using Autodesk.RevitServer.Enterprise.Common.ClientServer.DataContract.Model;

namespace Dalrafen.ModelStorage
{
    /// <summary>
    /// The BasicFileInfo stream of a model: who saved it with which Revit release and build, and
    /// its worksharing identity. Each BasicFileInfoStreamVersion adds the fields after the ones
    /// before it, so a field is read only when the stream's version has it.
    /// </summary>
    public class BasicFileInfo
    {
        public BasicFileInfoStreamVersion StreamVersion { get; private set; }
        public bool IsWorkshared { get; private set; }
        public WorksharingState WorksharingState { get; private set; }
        public string Username { get; private set; }
        public string CentralPath { get; private set; }
        public string RevitVersion { get; private set; }
        public string BuildVersion { get; private set; }
        public string LastSavePath { get; private set; }
        public int OpenWorksetDefault { get; private set; }
        public bool IsLT { get; private set; }
        public ModelIdentity CentralIdentity { get; private set; }
        public string LocaleWhenSaved { get; private set; }
        public bool AllLocalChangesSavedToCentral { get; private set; }
        public int LatestCentralVersion { get; private set; }
        public GUIDValue LatestCentralEpisode { get; private set; }
        public GUIDValue UniqueDocumentVersionIdentifier { get; private set; }

        public static BasicFileInfo Read(byte[] data)
        {
            // Encoding.Unicode makes ReadChars take two bytes per character, and disposing the
            // reader also closes the MemoryStream; a stream that ends early throws from the reads
            // rather than yielding partial info.
            using (var reader = new BinaryReader(new MemoryStream(data), Encoding.Unicode))
            {
                var info = new BasicFileInfo();
                // The cast does not check the value, so a version number above every known member
                // passes all the gates below and reads every field.
                info.StreamVersion = (BasicFileInfoStreamVersion)reader.ReadInt32();
                info.IsWorkshared = reader.ReadBoolean();
                info.WorksharingState = (WorksharingState)reader.ReadInt32();
                info.Username = readString(reader);
                info.CentralPath = readString(reader);
                info.RevitVersion = readString(reader);
                info.BuildVersion = readString(reader);
                // Default for streams too old to carry a central identity; it is replaced below
                // when the version has one.
                info.CentralIdentity = ModelIdentity.IdentityForModelsPre2013;
                // Each gate compares enum numbers, so it relies on the members being numbered in
                // the order their fields were added to the stream.
                if (info.StreamVersion >= BasicFileInfoStreamVersion.BFISV_LastSavePath)
                    info.LastSavePath = readString(reader);
                if (info.StreamVersion >= BasicFileInfoStreamVersion.BFISV_OpenWorksetDefault)
                    info.OpenWorksetDefault = reader.ReadInt32();
                if (info.StreamVersion >= BasicFileInfoStreamVersion.BFISV_IsLT)
                    info.IsLT = reader.ReadBoolean();
                if (info.StreamVersion >= BasicFileInfoStreamVersion.BFISV_CentralModelIdentity)
                    info.CentralIdentity = new ModelIdentity(readGuid(reader));
                if (info.StreamVersion >= BasicFileInfoStreamVersion.BFISV_LocaleWhenSaved)
                    info.LocaleWhenSaved = readString(reader);
                if (info.StreamVersion >= BasicFileInfoStreamVersion.BFISV_AllLocalChangesSavedToCentral)
                    info.AllLocalChangesSavedToCentral = reader.ReadBoolean();
                // The central version and episode come as a pair: an Int32 followed by a GUID.
                if (info.StreamVersion >= BasicFileInfoStreamVersion.BFISV_LatestCentralVersionAndEpisode)
                {
                    info.LatestCentralVersion = reader.ReadInt32();
                    info.LatestCentralEpisode = readGuid(reader);
                }
                if (info.StreamVersion >= BasicFileInfoStreamVersion.BFISV_UniqueDocumentVersionIdentifier)
                    info.UniqueDocumentVersionIdentifier = readGuid(reader);
                return info;
            }
        }

        /// <summary>
        /// Builds compare on their date part (e.g. 20190225 of "20190225_1515(x64)"), so a change
        /// of time stamp or platform suffix alone is the same build.
        /// </summary>
        public static bool IsBuildTheSame(string build1, string build2)
        {
            // "20190225_1515(x64)" and "20190225_0930(x86)" both reduce to "20190225" and count as
            // the same build; two nulls are equal, while null against a value is not.
            return String.Equals(buildDate(build1), buildDate(build2), StringComparison.OrdinalIgnoreCase);
        }

        private static string buildDate(string build)
        {
            if (build == null) return null;
            int cut = build.IndexOf('_');
            // A string without an underscore is compared whole, after trimming.
            return (cut < 0 ? build : build.Substring(0, cut)).Trim();
        }

        private static string readString(BinaryReader reader)
        {
            // The count is in characters, not bytes: 3 reads 6 bytes, and zero or a negative count
            // reads nothing more and gives "".
            int length = reader.ReadInt32();
            return length <= 0 ? "" : new string(reader.ReadChars(length));
        }

        private static GUIDValue readGuid(BinaryReader reader)
        {
            var value = new GUIDValue();
            value.deserialize(reader);
            return value;
        }
    }
}
