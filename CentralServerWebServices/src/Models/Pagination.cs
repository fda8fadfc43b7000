/*
 * Page number, page size and total count for a paged result.
 */
namespace CentralServerWebServices.Models
{
    public class Pagination
    {
        public int Page { get; set; }
        public int PageSize { get; set; }
        public int TotalCount { get; set; }
    }
}
