/*
 * Holds the metadata tracked for one monitored model file, plus static helpers used while
 * scanning. getFileViewableUrn builds a viewable URN from a file id, version and region code.
 * extractRelativePath strips a project's working folder from a full path. checkDateTimeRange
 * clamps a modification time into the range SQL Server datetime accepts, logging through the
 * supplied callback whenever it substitutes the minimum.
 */
using System;
using System.Data.SqlTypes;

namespace Dalrafen.IProjectMonitor
{
    public class FileDetails
    {
        public DateTime? LastModifiedDateTime { get; set; }
        public string LastModifiedBy { get; set; }
        public string RelativePath { get; set; }
        public string RevitVersion { get; set; }
        public int VersionNumber { get; set; }
        public string RevitBuild { get; set; }
        public string ExternalId { get; set; }
        public int Id { get; set; }
        public string ModelType { get; set; }
        
        public string ProjectPath { get; set; }
        public string RenamedFullPath { get; set; }
        public string FullPath { get; set; }

        /// <summary>
        /// Returns null when id is null or empty or version is below 1. A null or empty region
        /// gives "wipprod". For example, id "abc", version 3 and region "EMEA" give
        /// "urn:adsk.wipemea:fs.file:vf.abc?version=3".
        /// </summary>
        public static string getFileViewableUrn(string id, int version, string region)
        {
            if (String.IsNullOrEmpty(id))
                return null;
            if (version < 1)
                return null;
            var reg = "wipprod";
            if(!string.IsNullOrEmpty(region))
                reg = validRegionForId(region);

            return String.Format("urn:adsk.{0}:fs.file:vf.{1}?version={2}", reg, id, version);
        }

        /// <summary>
        /// Matching is exact and case-sensitive, so "us" or any unlisted code falls to the default.
        /// </summary>
        private static string validRegionForId(string region)
        {
            switch (region)
            {
                case "US": return "wipprod";
                case "EMEA": return "wipemea";
                case "APAC": return "wipprodanz";
                case "JPN": return "wips2nfl";
                case "DEU": return "wips5jku";
                case "IND": return "wips9vkd";
                case "GBR": return "wipsa3f7";
                case "CAN": return "wips7bwc";
                default: return "wipprod";
            }
        }

        public Int64 Size { get; set; }
        public string ViewableUrn {get; set;}
        
        /// <summary>
        /// Copies only the identity and version fields. ModelType, Size, ProjectPath and FullPath
        /// are left at their defaults, and RenamedFullPath and ViewableUrn are reset to empty.
        /// </summary>
        public FileDetails(FileDetails fd)
        {
            this.LastModifiedBy = fd.LastModifiedBy;
            this.LastModifiedDateTime = fd.LastModifiedDateTime;
            this.RelativePath = fd.RelativePath;
            this.RevitVersion = fd.RevitVersion;
            this.RevitBuild = fd.RevitBuild;
            this.ExternalId = fd.ExternalId;
            this.Id = fd.Id;
            this.VersionNumber = fd.VersionNumber;
            RenamedFullPath = "";
            ViewableUrn = "";
        }

        /// <summary>
        /// Id -1 and the "UNKNOWN" strings are the values a file has until real metadata is
        /// assigned.
        /// </summary>
        public FileDetails()
        {
            LastModifiedBy = "";
            LastModifiedDateTime = null;
            RelativePath = "";
            RevitVersion = "UNKNOWN";
            RevitBuild = "UNKNOWN";
            ExternalId = "";
            Id = -1;
            VersionNumber = 1;
            RenamedFullPath = "";
            ViewableUrn = "";
        }

        //the relative path is the full path without the project.WorkingDirectory
        public static string extractRelativePath(string projWorkingFolder, string fullPath)
        {
            // The prefix test ignores case and trims the folder but not fullPath. A path outside
            // the folder throws instead of returning a value.
            if (!fullPath.ToUpper().StartsWith(projWorkingFolder.Trim().ToUpper()))
                throw new ApplicationException("Model Path: " + fullPath + " does not fall within project working folder: " + projWorkingFolder);

            string relativePath = fullPath.Substring(projWorkingFolder.Trim().Length);

            // Only one leading separator is removed. For example, folder "C:\Proj " and path
            // "c:\proj\a\b.rvt" give "a\b.rvt".
            if (relativePath.StartsWith(@"\") || relativePath.StartsWith(@"/"))
            {
                relativePath = relativePath.Substring(1);
            }
            return relativePath;

        }

        public static DateTime checkDateTimeRange(DateTime? lastModifiedDateTime, Action<string> log)
        {
            
            // The hour is 11, so later times on the last day are also treated as out of range.
            DateTime maxSQLDateTime = new DateTime(9999, 12, 31, 11, 59, 59);
            DateTime minSQLDateTime = new DateTime(1753, 1, 1, 0, 0, 0);

            try
            {
                // A null input makes .Value throw, so it is handled by the catch and mapped to the
                // minimum as well.
                DateTime dt = lastModifiedDateTime.Value;
                if (dt > maxSQLDateTime || dt < minSQLDateTime)
                {
                    log("Date range for updated time is invalid: " + dt.ToShortDateString() + " setting to min value required by SQL.");
                    // SqlDateTime.MinValue is 1 January 1753. For example, a year-1600 date is
                    // logged and replaced by it.
                    return SqlDateTime.MinValue.Value;
                }
                return dt;
            }
            catch (Exception ex)
            {
                log("Date Range Exception: " + ex.Message + ".  Setting to minimum sql date.");
                return SqlDateTime.MinValue.Value;
            }

           
        }


    }
}
