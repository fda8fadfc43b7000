/*
 * Describes one corporate content file: its category by name and id, its path, size, checksum,
 * document version and save count.
 */
using System;
using System.Collections.Generic;

namespace CentralServerWebServices.Models.SOAP
{
    /// <summary>
    /// One piece of corporate content.
    /// </summary>
    [Serializable]
    public class WebContent
    {
        public string Category { get; set; }
        public int CategoryId { get; set; }
        public string Name { get; set; }
        public long FileSize { get; set; }
        /// <summary>
        /// The checksum is held as a long, like FileSize.
        /// </summary>
        public long FileChecksum { get; set; }
        public string FullPath { get; set; }
        public string DocumentVersion { get; set; }
        public int NumSaves { get; set; }
    }
}
