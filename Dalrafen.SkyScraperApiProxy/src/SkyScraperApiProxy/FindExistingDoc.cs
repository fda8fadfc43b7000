/*
 * Holds a match result for an incoming item: a list of candidate models, how they matched, and the
 * parser for that item. It answers two questions. First, whether the first candidate's version
 * already equals or exceeds the incoming version. Second, whether more than one candidate matched.
 * Both checks log a warning when they return true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dalrafen.SkyScraperApiProxy.Models;
using log4net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RestSharp;
using static Dalrafen.SkyScraperApiProxy.ItemJSONParser;

namespace Dalrafen.SkyScraperApiProxy
{
    internal class FindExistingDoc
    {
        private readonly ILog _log;
        private ItemJSONParser jsonModelParser;
        private Tuple<List<SkyScraperApiModel>, MatchingType> existingDocs;

        public FindExistingDoc(Tuple<List<SkyScraperApiModel>, MatchingType> existingDocs, ItemJSONParser jsonModelParser, ILog log)
        {
            this.jsonModelParser = jsonModelParser;
            this.existingDocs = existingDocs;
            _log = log;
        }

        /// <summary>
        /// Null when the list is empty; only the first candidate is ever compared.
        /// </summary>
        public SkyScraperApiModel ExistingDoc => existingDocs.Item1.FirstOrDefault();   //item found that matches document

        public MatchingType ExistingDocMatchingType => existingDocs.Item2;      //how it matched

        internal bool ExistingDocIsLatest()
        {
            int fileCount = -1;
            if (ExistingDoc != null)  //already a doc in the list
            {
                // TryParse sets fileCount to 0 when Version is not an integer, so such a document
                // counts as latest only against an incoming version of 0 or less. Example: "3"
                // against 3 returns true; "2" against 3 returns false.
                int.TryParse(ExistingDoc.Version, out fileCount);
                if (fileCount >= jsonModelParser.VersionNumberAsInt)    //if we have the same version then ignore this file, m ust have been a dupe
                {
                    _log.Warn("Found duplicated model for'" + jsonModelParser.Name + "' (" + ItemJSONParser.GetMatchingItemsString(ExistingDocMatchingType) + ". Using the one already in the list with a higher Version: "
                        + ExistingDoc.Version + " than existing version " + jsonModelParser.VersionNumber);
                    return true;
                }
            }

            return false;
        }

        internal bool HasTooManyExistingDoc()
        {
            // Zero or one candidate returns false.
            if (existingDocs.Item1.Count > 1)
            {
                _log.Warn("Too many models matches for file " + jsonModelParser.Name + $" in found list! Details: " +
                    $"Found: {existingDocs.Item1.Count} models. {ItemJSONParser.GetMatchingItemsString(ExistingDocMatchingType)}");
                return true;
            }
            return false;
        }
    }
}
