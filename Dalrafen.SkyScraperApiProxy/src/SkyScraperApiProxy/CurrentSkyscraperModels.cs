/*
 * Holds the models already known, keyed by id, and compares items parsed from API listings against
 * them. The constructor chosen sets the mode. With alwaysReturnNoChanges, every query reports no
 * change and an empty path. With a null model set, every item counts as changed and without a
 * size. Otherwise GetMatchedModel finds the stored model, and its LastUpdated, Size and FolderPath
 * drive the answers.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Dalrafen.SkyScraperMonitor.Utils;
using log4net;

namespace Dalrafen.SkyScraperApiProxy
{
    using System.Collections.Concurrent;
    using System.Diagnostics.CodeAnalysis;

    public class CurrentSkyscraperModels
    {
        /// <summary>
        /// This initializer runs before every constructor. _models is null only after the
        /// parameterless constructor, or when a null dictionary is passed in.
        /// </summary>
        private Dictionary<string, SkyScraperApiModel> _models = new Dictionary<string, SkyScraperApiModel>();
        private readonly bool _alwaysReturnNoChanges;

        private readonly List<string> _deletedItemIds = new List<string>();
        public CurrentSkyscraperModels(bool alwaysReturnNoChanges)
        {
           _models = new Dictionary<string, SkyScraperApiModel>();
            _alwaysReturnNoChanges = alwaysReturnNoChanges;
        }

        public CurrentSkyscraperModels()
        {
            _models = null;
        }

        /// <summary>
        /// The caller's dictionary is stored as the same instance, so later changes to it show up
        /// here. Its keys are what non-BIM360 items are matched against.
        /// </summary>
        public CurrentSkyscraperModels(Dictionary<string, SkyScraperApiModel> models)
        {
            _models = models;
        }

        /// <summary>
        /// Each model is copied through SkyScraperApiModel's copy constructor and keyed by its Id.
        /// An exception stops the loop and keeps the models added before it.
        /// </summary>
        public CurrentSkyscraperModels(IList<SkyScraperApiModel> models)
        {
            if (_models == null)
            {
                _models = new Dictionary<string, SkyScraperApiModel>();
            }
            try
            {
                foreach (var model in models)
                {
                    // A repeated Id keeps the first model.
                    if (!_models.ContainsKey(model.Id))
                        _models.Add(model.Id, new SkyScraperApiModel(model));
                }
            }
            catch
            {

            }
        }

        public int Count
        {
            get
            {
                if (_models == null)
                {
                    return 0;
                }

                return _models.Count;
            }
        }

        /// <summary>
        /// Writes a count line, then one numbered line per model starting at 1, with "N/A" for a
        /// missing path, folder id or GUID.
        /// </summary>
        public void Output(Action<string> log)
        {
            if (_models == null)
            {
                log("CurrentModels() Null models!");
                return;
            }
            log(string.Format("Total models: {0}", _models.Count));
            var counter = 0;            foreach (var m in _models)
            {
                var model = m.Value;
                log($"[{++counter}] ID: {model.Id} | Path: {model.FolderPath ?? "N/A"} | FolderID: {model.FolderId ?? "N/A"} | GUID: {model.Guid ?? "N/A"}");

            }
        }

        /// <summary>
        /// A BIM360 item matches on model Id and also on FolderId when both are present. Any other
        /// item matches on the dictionary key. When nothing matches, FirstOrDefault returns a
        /// default pair, so the result is null.
        /// </summary>
        internal SkyScraperApiModel GetMatchedModel(ItemJSONParser jsonModelParser)
        {
            if (_models == null)
            {
                return null;
            }
            if (jsonModelParser.IsBIM360)
            {
                if (string.IsNullOrEmpty(jsonModelParser.Id) || string.IsNullOrEmpty(jsonModelParser.FolderId))
                {
                    return _models.FirstOrDefault(x => x.Value.Id == jsonModelParser.Id).Value;
                }
                else
                {
                    return _models.FirstOrDefault(x => x.Value.Id == jsonModelParser.Id && x.Value.FolderId == jsonModelParser.FolderId).Value;
                }
            }
            else
            {
                return _models.FirstOrDefault(x => x.Key == jsonModelParser.Id).Value;
            }
        }

        /// <summary>
        /// An unknown item counts as changed. A known item changes when LastUpdated differs or when
        /// the sizes differ. An incoming size of "0" is never compared: a stored size of "1024"
        /// with an incoming "0" gives no change, while an incoming "2048" gives a change.
        /// </summary>
        internal bool HasChanges(ItemJSONParser jsonModelParser)
        {
            if (_alwaysReturnNoChanges)
            {
                return false;
            }

            if (_models == null)
            {
                return true;
            }


            var matchedModel = GetMatchedModel(jsonModelParser);

            return matchedModel == null ||
                   (matchedModel.LastUpdated != jsonModelParser.LastModifiedTime ||
                    (jsonModelParser.Size != "0" && matchedModel.Size != jsonModelParser.Size));


           
        }

        /// <summary>
        /// True when the item is unknown or when its stored Size is null or empty.
        /// </summary>
        internal bool HasNoSize(ItemJSONParser jsonModelParser)
        {
         if (_alwaysReturnNoChanges)
            {
                return false;
            }
            if (_models == null)
            {
                return true;
            }
            var matchedModel = GetMatchedModel(jsonModelParser);
            if (matchedModel == null)
            {
                return true;
            }
            return string.IsNullOrEmpty(matchedModel.Size);
        }


        /// <summary>
        /// Returns "" when nothing matches. A matched model's FolderPath is returned as stored, so
        /// it may be null.
        /// </summary>
        internal string GetFullPath(ItemJSONParser jsonModelParse)
        {
            if (_alwaysReturnNoChanges)
            {
               return string.Empty;
            }

            if (_models == null)
            {
                return string.Empty;
            }

            var matchedModel = GetMatchedModel(jsonModelParse);
            if (matchedModel == null)
            {
                return string.Empty;
            }
            return matchedModel.FolderPath;
        }
    }
}
