/*
 * Carries the parameters for creating a task and copies them onto a Task. Because the constructor
 * is private, instances come from the static factories and are then adjusted through chainable
 * setters that return the same object. SetTaskValues writes only the values that were supplied and
 * leaves the task's own values in place otherwise.
 */
using System;
using System.Web;

namespace Telsavia.Tasks
{
    public class CreateTaskSpecs
    {
        /// <summary>
        /// Defaults are no user, server or parent, an empty version, and Scheduled as the creator.
        /// Each factory overwrites only the properties it lists.
        /// </summary>
        private CreateTaskSpecs()
        {
            RevitUserId = null;
            Server = null;
            ParentTask = null;
            RevitVersion = "";
            Creator = TaskCreatorType.Scheduled;
        }

        public enum TaskCreatorType { Immediate, Scheduled, WebTrigger, TaskAutomation, Manual }
        public bool HasParent { get { return (ParentTask != null); } }


        public int?                 RevitUserId { get; internal set; }
        public string               RevitVersion { get; internal set; }
        public string               Server { get; internal set; }
        public Task.TaskScopeEnum   Scope { get; internal set; }
        public TaskCreatorType      Creator { get; internal set; }
        public string               Target { get; internal set; }
        public Task                 ParentTask { get; internal set; }
        public string               TargetId { get; internal set; }
        public string               ExtraPayload { get; internal set; }
        public int                  DbId { get; internal set; }

        internal CreateTaskSpecs SetPayload(string payload)
        {
            ExtraPayload = payload;
            return this;
        }

        internal CreateTaskSpecs SetRevitVersion(string revitVersion)
        {
            RevitVersion = revitVersion;
            return this;
        }

        internal CreateTaskSpecs SetTaskCreatorType(TaskCreatorType taskCreatorType)
        {
            Creator = taskCreatorType;
            return this;
        }

        internal CreateTaskSpecs SetTargetId(string id)
        {
            TargetId = id;
            return this;
        }

        internal CreateTaskSpecs SetDbId(int id)
        {
            DbId = id;
            return this;
        }

        internal CreateTaskSpecs SetRevitUserId(int id)
        {
            RevitUserId = id;
            return this;
        }

        internal CreateTaskSpecs SetServer(string s)
        {
            Server = s;
            return this;
        }

        /// <summary>
        /// A child in a task sequence inherits scope, target, target id, server and version from
        /// the parent's specs, but not the user, payload or DbId. Its Creator falls back to
        /// Scheduled.
        /// </summary>
        internal static CreateTaskSpecs GetTaskSequenceChildSpecs(CreateTaskSpecs parentTaskSpecs, Task parent)
        {
            return new CreateTaskSpecs()
            {
                Scope = parentTaskSpecs.Scope,
                TargetId = parentTaskSpecs.TargetId,
                Server = parentTaskSpecs.Server,
                Target = parentTaskSpecs.Target,
                RevitVersion = parentTaskSpecs.RevitVersion,
                ParentTask = parent
            };
        }


        internal static CreateTaskSpecs GetTaskSpecs(Task.TaskScopeEnum scope, string targetPath)
        {
            // TargetId is set to an empty string rather than left null.
            return new CreateTaskSpecs
            {
                Scope = scope,
                TargetId = "",
                Target = targetPath
            };
        }

        internal static CreateTaskSpecs GetServerTaskSpecs(Task.TaskScopeEnum scope)
        {
            // Server-scoped tasks target the local machine's name.
            return new CreateTaskSpecs
            {
                Scope = scope,
                Target = Environment.MachineName
            };
        }

        /// <summary>
        /// Null or empty values are skipped, so an empty RevitVersion keeps the task's existing
        /// ProcessingApplication. Target is not copied from the specs. When there is a parent, the
        /// task takes the parent's Target, or "" if that is null.
        /// </summary>
        internal void SetTaskValues(Task t)
        {
            if (RevitUserId != null)
            {
                t.RevitUserId = RevitUserId.Value;
            }

            if (!string.IsNullOrEmpty(RevitVersion))
            {
                t.ProcessingApplication= RevitVersion;
            }

            if (!string.IsNullOrEmpty(Server))
            {
                t.Server = Server;
            }

            if (HasParent)
            {
                t.ParentId = ParentTask.Id;
                t.Target = ParentTask.Target ?? "";
            }
        }
    }
}
