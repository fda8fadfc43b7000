using System.Runtime.CompilerServices;

// 035's ProjectWise action uses this assembly's ActionUtilities and Logging.
[assembly: InternalsVisibleTo("TaskAction.ProjectWise")]
