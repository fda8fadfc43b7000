/*
 * Describes the task to be created: Revit user, Revit version, server, scope, creator type,
 * target, target id, parent task and extra payload. Instances come only from the three static
 * factories, because the constructor is private. The internal fluent setters then refine a spec.
 * SetTaskValues copies the optional values onto a Task. A child spec for a task sequence reuses
 * its parent spec's routing values and links to the parent Task.
 */
namespace Telsavia.Tasks
{
    public class CreateTaskSpecs
    {
        /// <summary>
        /// Defaults: no user, no server, no parent, empty RevitVersion, and Creator Scheduled
        /// unless SetTaskCreatorType changes it.
        /// </summary>
        private CreateTaskSpecs()
        {
            RevitUserId = null;
            Server = null;
            ParentTask = null;
            RevitVersion = "";
            Creator = TaskCreatorType.Scheduled;
        }

        /// <summary>
        /// True only when a factory supplied a parent Task; SetTaskValues uses it to fill ParentId
        /// and Target.
        /// </summary>
        public bool HasParent => ParentTask != null;
        #region spec to be set

        public int? RevitUserId { get; internal set; }

        public string RevitVersion { get; internal set; }

        public string Server { get; internal set; }

        public Task.TaskScopeEnum Scope { get; internal set; }

        public TaskCreatorType Creator { get; internal set; }

        public string Target { get; internal set; }

        public Task ParentTask { get; internal set; }

        public string TargetId { get; internal set; }

        public string ExtraPayload { get; internal set; }

        #endregion

        #region modifying the spec

        /// <summary>
        /// Each setter returns the same instance so calls chain, e.g. GetTaskSpecs(scope,
        /// path).SetServer("s1").SetRevitUserId(5) yields one spec carrying all three values.
        /// </summary>
        internal CreateTaskSpecs SetPayload(string payload)
        {
            this.ExtraPayload = payload;
            return this;
        }

        internal CreateTaskSpecs SetRevitVersion(string revitVersion)
        {
            this.RevitVersion = revitVersion;
            return this;
        }

        internal CreateTaskSpecs SetTaskCreatorType(TaskCreatorType taskCreatorType)
        {
            this.Creator = taskCreatorType;
            return this;
        }

        internal CreateTaskSpecs SetTargetId(string id)
        {
            this.TargetId = id;
            return this;
        }

        internal CreateTaskSpecs SetRevitUserId(int id)
        {
            this.RevitUserId = id;
            return this;
        }

        internal CreateTaskSpecs SetServer(string s)
        {
            this.Server = s;
            return this;
        }

        #endregion

        #region contructors

        /// <summary>
        /// Copies Scope, TargetId, Server, Target and RevitVersion from the parent spec.
        /// RevitUserId, ExtraPayload and Creator are not copied, so the child starts with null,
        /// null and Scheduled.
        /// </summary>
        internal static CreateTaskSpecs GetTaskSequenceChildSpecs(CreateTaskSpecs parentTaskSpecs, Task parent)
        {
            return new CreateTaskSpecs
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
            var specs = new CreateTaskSpecs
            {
                Scope = scope,
                TargetId = "",  //will force unique creation
                Target = targetPath
            };

            return specs;
        }

        /// <summary>
        /// The target id is the local machine name; Target is left null.
        /// </summary>
        internal static CreateTaskSpecs GetServerTaskSpecs(Task.TaskScopeEnum scope)
        {
            var specs = new CreateTaskSpecs
            {
                Scope = scope,
                TargetId = System.Environment.MachineName,
            };

            return specs;
        }

        /// <summary>
        /// Only values that are set are written, so a null RevitUserId or an empty RevitVersion or
        /// Server leaves the Task's existing value untouched. Scope, TargetId, Creator and
        /// ExtraPayload are not written here.
        /// </summary>
        internal void SetTaskValues(Task t)
        {
            if (this.RevitUserId.HasValue)
            {
                t.RevitUserId = this.RevitUserId.Value;
            }

            if (!string.IsNullOrEmpty(this.RevitVersion))
            {
                t.ProcessingApplication = this.RevitVersion;
            }

            if (!string.IsNullOrEmpty(this.Server))
            {
                t.Server = this.Server;
            }

            if (this.HasParent)
            {
                // With a parent, the Task's Target comes from the parent Task rather than from
                // this spec's Target, with null mapped to "".
                t.ParentId = ParentTask.Id;

                //Target is from Project
                t.Target = ParentTask.Target ?? "";
            }

        }

        #endregion


        public enum TaskCreatorType
        {
            Immediate,
            Scheduled,
            WebTrigger,
            TaskAutomation
        }

    }
}
