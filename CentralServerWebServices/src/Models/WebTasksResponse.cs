/*
 * One page of WebTask results together with its pagination details.
 */
using CentralServerWebServices.Models.SOAP;
using System.Collections.Generic;

namespace CentralServerWebServices.Models
{
    public class WebTasksResponse
    {
        public Pagination Pagination { get; set; }
        public List<WebTask> Results { get; set; }
    }
}
