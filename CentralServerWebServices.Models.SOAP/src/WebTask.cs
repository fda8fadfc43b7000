/*
 * Carries a task from the server to a task processor and back: what to run and where, on which
 * project and Revit version, with its parameters and post-task action, then its status, timing,
 * errors, outputs and log entries. The four list properties start as empty lists on a new
 * instance, so a processor can add to them without creating them first.
 */
using System;
using System.Collections.Generic;

namespace CentralServerWebServices.Models.SOAP
{
    /// <summary>
    /// A task as handed to a task processor and sent back with its outcome.
    /// </summary>
    [Serializable]
    public class WebTask
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string TypeName { get; set; }
        /// <summary>
        /// Scope and TargetType share the WebTaskScope type: one is the task's scope, the other the
        /// kind of thing Target names.
        /// </summary>
        public WebTaskScope Scope { get; set; }
        public string Target { get; set; }
        public WebTaskScope TargetType { get; set; }
        public WebTaskStatus Status { get; set; }
        public string Project { get; set; }
        public int RevitUserId { get; set; }
        public string Server { get; set; }
        public string Processor { get; set; }
        public bool ProcessedPostAction { get; set; }
        public string ProjectId { get; set; }
        public string ProjectWorkingFolder { get; set; }
        /// <summary>
        /// Null when the task has no parent; child tasks are listed by id in ChildTaskIds.
        /// </summary>
        public int? ParentId { get; set; }
        public List<int> ChildTaskIds { get; set; } = new List<int>();
        public string RevitVersion { get; set; }
        public string Configuration { get; set; }
        public List<WebTaskParameter> Parameters { get; set; } = new List<WebTaskParameter>();
        public WebTaskPostAction PostAction { get; set; }
        /// <summary>
        /// Username and Password go with this flag.
        /// </summary>
        public bool SpecificUserCredentials { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public string OutputRootFolder { get; set; }
        public DateTime DateCreated { get; set; }
        /// <summary>
        /// Null until the task has started, while DateCreated is always set.
        /// </summary>
        public DateTime? DateStarted { get; set; }
        public string LogFile { get; set; }
        public string ErrorMessage { get; set; }
        /// <summary>
        /// ErrorMessage, ErrorNumber and ErrorType stay null while no error has been recorded.
        /// </summary>
        public int? ErrorNumber { get; set; }
        public TaskErrorType? ErrorType { get; set; }
        public int? TaskProcessId { get; set; }
        public int? FileLoadTime { get; set; }
        public bool CreateActivity { get; set; }
        public string ActivityMessage { get; set; }
        public string ActivityURL { get; set; }
        public string ThumbnailURL { get; set; }
        public List<string> OutputFiles { get; set; } = new List<string>();
        public List<WebTaskEventLog> EventLogs { get; set; } = new List<WebTaskEventLog>();
    }
}
