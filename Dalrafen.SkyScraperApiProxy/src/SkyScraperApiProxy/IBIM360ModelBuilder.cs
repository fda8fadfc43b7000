/*
 * Declares a builder that takes a model's folder id and path, guids, size, storage, region, mime
 * type, description and version dates through setters, and hands back a SkyScraperApiModel from
 * GetBIM360Model.
 */
using System;

namespace Dalrafen.SkyScraperApiProxy
{
    public interface IBIM360ModelBuilder
    {
        SkyScraperApiModel GetBIM360Model();
        void SetFolderDetails(string folderId, string fullFolderPath);
        void SetGuids(string mGuid, string pGuid);
        void SetSize(string s);
        void SetStorage(string stg);
        void SetRegion(string reg);
        void SetMimeType(string mType);
        void SetDescription(string desc);
        void SetVersionDates(string mVersion, DateTime mCreated, DateTime mLastUpdated);
    }
}
