/*
 * Carries one item's identity and context into BIM360FullPath: its URN, name, version Id, parent
 * folder Id, project, search folder path and the response dictionary shared between lookups. The
 * two constructors fill the same members, one from explicit values and one from an ItemJSONParser.
 */
using System.Collections.Concurrent;
using Dalrafen.SkyScraperApiProxy;

namespace Dalrafen.SkyScraperMonitor.ForgeAPIHelpers
{
    internal class FullPathDetails
    {
        public SkyScraperApiProject a360Project { get; private set; }
        /// <summary>
        /// Keyed by item URN. BIM360FullPath stores each items-endpoint response body here and
        /// reads it back instead of repeating the request.
        /// </summary>
        public ConcurrentDictionary<string, string> itemIdToResponse { get; private set; }


        public string Name { get; internal set; }
        public string Urn { get; internal set; }
        public string FolderId { get; internal set; }
        public string Id { get; internal set; }

        public string FullFolderPath { get; internal set; }

        internal FullPathDetails(string urn, string modelName, string id, string folderId, SkyScraperApiProject a360Project, string fullFolderPath, ConcurrentDictionary<string, string> itemIdToResponse)
        {
            Urn = urn;
            Name = modelName;
            Id = id;
            FolderId = folderId;
            this.a360Project = a360Project;
            FullFolderPath = fullFolderPath;
            this.itemIdToResponse = itemIdToResponse;
        }

        internal FullPathDetails(ItemJSONParser jsonModelParser, SkyScraperApiProject a360Project, string fullFolderPath, ConcurrentDictionary<string, string> itemIdToResponse)
        {
            Urn = jsonModelParser.Urn;
            Name = jsonModelParser.Name;
            Id = jsonModelParser.Id;
            FolderId = jsonModelParser.FolderId;
            FullFolderPath = fullFolderPath;
            this.a360Project = a360Project;
            this.itemIdToResponse = itemIdToResponse;
        }

    }
}
