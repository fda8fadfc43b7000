namespace TaskActionAPI
{
    /// <summary>
    /// One post-task action. The host finds each public class implementing it in the plug-in
    /// folder (TaskActionService) and picks it by GetName().
    /// </summary>
    public interface ITaskActionProcessor
    {
        /// <summary>The name the task definitions store as the post-task action type.</summary>
        string GetName();

        string GetDisplayName();

        /// <summary>True when the console should offer TestConfiguration before saving.</summary>
        bool TestBeforeExecute();

        /// <summary>True when the action must run in order with the task's other actions.</summary>
        bool GetIsSynchronous(TaskActionConfig config);

        /// <summary>The user the action's OAuth token was issued to, if it uses one.</summary>
        string GetOAuthUser(TaskActionConfig config);

        /// <summary>Answers a named query of the configuration screen (folder lists and the like).</summary>
        string ExecuteMethod(TaskActionConfig config, string methodName, out string log);

        bool TestConfiguration(TaskActionConfig config, out string message);

        bool Execute(TaskActionConfig config, Task task, out string message);
    }
}
