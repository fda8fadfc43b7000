using System.IO;
using System.Threading.Tasks;
using DalrafenAconexApi.Models;
using Refit;

namespace DalrafenAconexApi
{
    /// <summary>
    /// Refit turns each method into an HTTP request; the route placeholders are filled from
    /// parameters with matching names.
    /// </summary>
    public interface IAconexClient
    {
        /// <summary>
        ///     Gets a list of projects.
        /// </summary>
        /// <returns>The projects.</returns>
        [Headers("Accept: application/xml")]
        [Get("/projects")]
        Task<ProjectResults> GetProjects();

        /// <summary>
        ///     Searches the document register of a project.
        /// </summary>
        /// <returns>The documents.</returns>
        [Headers("Accept: application/xml")]
        [Get("/projects/{projectId}/register")]
        Task<AconexRegisterSearch> GetDocuments(long projectId, [Query] string search_query, [Query] string return_fields,
            [Query] string search_type, [Query] int page_size, [Query] int page_number);
        
        /// <summary>
        /// Same route as GetDocuments but sends only return_fields, leaving search, paging and
        /// search type to the service.
        /// </summary>
        [Headers("Accept: application/xml")]
        [Get("/projects/{projectId}/register")]
        Task<AconexRegisterSearch> GetAllDocuments(long projectId, [Query] string return_fields);

        /// <summary>
        /// Gets the register schema of a project.
        /// </summary>
        [Headers("Accept: application/xml")]
        [Get("/projects/{projectid}/register/schema")]
        Task<RegisterSchema> GetDocumentSchema(long projectId);

        /// <summary>
        /// Gets the schema for a specific document type.
        /// </summary>
        [Headers("Accept: application/xml")]
        [Get("/projects/{projectid}/projectfields/documenttype/{documentTypeId}")]
        Task<RegisterSchema> GetDocumentSchema(long projectId, long documentTypeId);

        /// <summary>
        /// Gets the document metadata.
        /// </summary>
        [Headers("Accept: application/xml")]
        [Get("/projects/{projectid}/register/{documentid}/metadata")]
        Task<RegisterDocument> GetDocumentMetadata(long projectId, long documentId);

        /// <summary>
        /// Downloads the document as a stream.
        /// </summary>
        [Get("/projects/{projectid}/register/{documentid}")]
        Task<Stream> DownloadDocument(long projectId, long documentId);

        /// <summary>
        /// Downloads the document as a compressed stream.
        /// </summary>
        [Headers("Accept-Encoding: gzip, deflate, sdch")]
        [Get("/projects/{projectid}/register/{documentid}")]
        Task<Stream> DownloadDocumentAsZip(long projectId, long documentId);

        /// <summary>
        /// Gets the schema defined for a specific project.
        /// </summary>
        [Headers("Accept: application/xml")]
        [Get("/projects/{projectId}/projectField")]
        Task<AconexProjectFieldResult> GetProjectFields(long projectId);

        /// <summary>
        /// No Accept header is set, unlike the other XML calls, so the response format is whatever
        /// the service sends by default.
        /// </summary>
        [Get("/projects/{projectid}/backgroundJob/status/{jobId}")]
        Task<AconexBackgroundJobStatus> GetUploadJobStatus(long projectId, long jobId);
    }
}
