/*
 * Builds one SkyScraperApiModel in place: GetBuilder creates a builder and runs the private
 * validating SetModel, callers then apply the optional setters, and GetBIM360Model returns the
 * model. The builder holds a single model instance and returns that same object on every call, so
 * setter calls made after it has been handed out still change it. The region, MIME type and
 * description setters put defaults in place of null or empty input; the others store their
 * argument as given.
 */
using Dalrafen.SkyScraperMonitor;
using System;

namespace Dalrafen.SkyScraperApiProxy
{
    public class BIM360ModelBuilder
         : IBIM360ModelBuilder
    {
        private readonly SkyScraperApiModel _model = new SkyScraperApiModel();

        public SkyScraperApiModel GetBIM360Model()
        {
            return _model;
        }

        /// <summary>
        /// Throws ArgumentException when the project id, model id, urn or name is null or empty,
        /// before any field is written, so a failed call leaves the model at its constructor
        /// defaults. Region is stored without a check, and the Urn getter later formats with it.
        /// </summary>
        private void SetModel(string pId, string mId, string mUrn, string nm, string region)
        {
            if (string.IsNullOrEmpty(pId))
                throw new ArgumentException("Invalid project id input");
            if (string.IsNullOrEmpty(mId))
                throw new ArgumentException("Invalid model id input");
            if (string.IsNullOrEmpty(mUrn))
                throw new ArgumentException("Invalid model urn input");
            if (string.IsNullOrEmpty(nm))
                throw new ArgumentException("Invalid model name input");

            _model.ProjectId = pId;
            _model.Id = mId;
            _model.Urn = mUrn;
            _model.Name = nm;
            _model.Region = region;
        }

        public void SetFolderDetails(string folderId, string fullFolderPath)
        {
            _model.FolderId = folderId;
            _model.FolderPath = fullFolderPath;
        }

        public void SetGuids(string mGuid, string pGuid)
        {
            _model.Guid = mGuid;
            _model.ProjectGuid = pGuid;
        }

        public void SetSize(string s)
        {
            _model.Size = s;
        }

        public void SetStorage(string stg)
        {
            _model.StorageLocation = stg;
        }

        public void SetRegion(string reg)
        {
            _model.Region = string.IsNullOrEmpty(reg) ? "US" : reg;
        }

        public void SetMimeType(string mType)
        {
            _model.MimeType = string.IsNullOrEmpty(mType) ? "application/vnd.autodesk.r360" : mType;
        }

        public void SetDescription(string desc)
        {
            _model.Description = string.IsNullOrEmpty(desc) ? "" : desc;
        }

        public void SetVersionDates(string mVersion, DateTime mCreated, DateTime mLastUpdated)
        {
            _model.Version = mVersion;
            _model.Created = mCreated;
            _model.LastUpdated = mLastUpdated;
        }

        public static IBIM360ModelBuilder GetBuilder(string projectId, string Id, string Urn, string Name, string region)
        {
            var b = new BIM360ModelBuilder();
            b.SetModel(projectId, Id, Urn, Name, region);

            return b;
        }
    }
}
