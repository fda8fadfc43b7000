using System.Collections.Generic;
using System.Linq;

namespace Dalrafen.SkyScraperMonitor.Models
{
    /// <summary>
    /// Models the response from a call to /bim360/docs/v1/projects/:project_id/custom-attribute-definitions where we ask for a pagination limit case >517 as we have over 500 types
    /// 
    /// </summary>
    public class Bim360MetadataDefinitions
    {
        /// <summary>
        /// Property names are lower camel case to match the JSON field names.
        /// </summary>
        public List<CustomAttributeResults> results { get; set; }
        public CustomAttributePagination pagination { get; set; }

        /// <summary>
        /// Case-insensitive name match via ToUpper. Throws if results is null or any entry has a
        /// null name.
        /// </summary>
        public bool HasDalrafenHash()
        {
            return results.FirstOrDefault(x => x.name.ToUpper() == "DALRAFENHASH" ) != null;
        }

        public int GetDalrafenHashId()
        {
            // Throws NullReferenceException when no such attribute exists; check HasDalrafenHash
            // first.
            return results.FirstOrDefault(x => x.name.ToUpper() == "DALRAFENHASH").id;
        }
    }


    /// <summary>
    /// Paging block from the response. nextUrl is null or empty when there are no more pages.
    /// </summary>
    public class CustomAttributePagination
    {
        public int limit { get; set; }
        public int offset { get; set; }
        public int totalResults { get; set; }
        public string previousUrl { get; set; }
        public string nextUrl { get; set; }
    }

    /// <summary>
    /// e.g. When building jsons to be sent use one of these 
    ///           {
    ///"assetIds":["1711016"],
    ///"metadata":{"DalrafenHash":"2F47B3C692C3552D5176B82BBB57BB0D7CA9B1A2"}
    ///}
    ///
    /// </summary>
    public class CustomAttributeResults
    {
        public int id { get; set; }
        public string name { get; set; }
        public string type { get; set; }
        public List<string> arrayValues { get; set; }
    }

    /// <summary>
    /// {
    ///    "errors": [
    ///        {
    ///            "id": 16835,
    ///            "status": "400",
    ///            "code": "CUSTOM-ATTRIBUTE-DEFINITION-DUPLICATE-NAME",
    ///            "title": "CUSTOM_ATTRIBUTE DUPLICATE DEFINITION NAME WITH PROJECT",
    ///            "detail": "Duplicate definition name 'DalrafenHash'"
    ///        }
    ///    ]
    ///}
    /// </summary>
    class ErrorsJson
    {
        public Error[] errors { get; set; }
    }

    /// <summary>
    /// id and status are strings here, although the sample shows id as a number.
    /// </summary>
    public class Error
    {
        public string id { get; set; }
        public string status { get; set; }
        public string code { get; set; }
        public string title { get; set; }
        public string detail { get; set; }
    }
}
