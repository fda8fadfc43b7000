using System;
using System.Collections.Generic;
using System.IO;
using Dalrafen.ModelStorage;
using RVTReader.RVT;

namespace Dalrafen.VersionManager
{
    /// <summary>
    /// Finds the latest file of each model data stream in a Revit Server model's Data folder.
    /// Stream files are named after their stream ("BasicFileInfo", "HistoryTable", ...) with the
    /// version that wrote them after a dot ("BasicFileInfo.12"); element stream partitions are
    /// "ElementStream.&lt;partition&gt;.&lt;version&gt;". The newest version of each counts.
    /// </summary>
    public class ModelDataVersionManager
    {
        private readonly string _dataFolder;
        private readonly DataFormatVersion _version;

        public ModelDataVersionManager(string dataFolder, DataFormatVersion version)
        {
            _dataFolder = dataFolder;
            _version = version;
        }

        /// <summary>
        /// The last non-element stream the data format has.
        /// </summary>
        private ModelDataStreamType lastStream()
        {
            switch (_version)
            {
                case DataFormatVersion.First: return ModelDataStreamType.mdstLastNonElementStream2011;
                case DataFormatVersion.HaveTransmissionDataStream: return ModelDataStreamType.mdstLastNonElementStream2012;
                default: return ModelDataStreamType.mdstLastNonElementStream2013;
            }
        }

        public string GetLatestStreamFile(ModelDataStreamType stream)
        {
            IDictionary<string, string> basicFiles = new Dictionary<string, string>();
            IDictionary<int, string> histories = new Dictionary<int, string>();
            if (!GetLatestStreamFiles(ref basicFiles, ref histories))
                return null;
            string file;
            return basicFiles.TryGetValue(streamName(stream), out file) ? file : null;
        }

        /// <summary>
        /// Fills basicFiles (stream name to file) with the non-element streams and histories
        /// (partition to file) with the element streams. False when the folder holds none.
        /// </summary>
        public bool GetLatestStreamFiles(ref IDictionary<string, string> basicFiles, ref IDictionary<int, string> histories)
        {
            if (!Directory.Exists(_dataFolder))
                return false;

            var streamVersions = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
            var partitionVersions = new Dictionary<int, int>();
            foreach (string file in Directory.GetFiles(_dataFolder))
            {
                string[] parts = Path.GetFileName(file).Split('.');
                int version;
                if (parts.Length == 3 && parts[0].Equals(streamName(ModelDataStreamType.mdstElementStream), StringComparison.OrdinalIgnoreCase))
                {
                    int partition;
                    if (!int.TryParse(parts[1], out partition) || !int.TryParse(parts[2], out version)) continue;
                    if (!partitionVersions.ContainsKey(partition) || partitionVersions[partition] < version)
                    {
                        partitionVersions[partition] = version;
                        histories[partition] = file;
                    }
                    continue;
                }
                if (parts.Length > 2) continue;
                version = 0;
                if (parts.Length == 2 && !int.TryParse(parts[1], out version)) continue;
                for (var s = ModelDataStreamType.mdstFirstNonElementStream; s <= lastStream(); s++)
                {
                    string name = streamName(s);
                    if (!name.Equals(parts[0], StringComparison.OrdinalIgnoreCase)) continue;
                    if (!streamVersions.ContainsKey(name) || streamVersions[name] < version)
                    {
                        streamVersions[name] = version;
                        basicFiles[name] = file;
                    }
                }
            }
            return basicFiles.Count > 0 || histories.Count > 0;
        }

        /// <summary>
        /// The stream's own name; the First/Last range markers share values with streams and are
        /// no names of their own.
        /// </summary>
        private static string streamName(ModelDataStreamType stream)
        {
            foreach (string name in Enum.GetNames(typeof(ModelDataStreamType)))
            {
                if (name.StartsWith("mdstFirst") || name.StartsWith("mdstLast")) continue;
                if ((ModelDataStreamType)Enum.Parse(typeof(ModelDataStreamType), name) == stream)
                    return name.Substring("mdst".Length);
            }
            return stream.ToString();
        }
    }
}
