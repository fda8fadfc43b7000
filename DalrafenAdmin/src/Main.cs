/*
 * Command-line entry point. The CommandLine parser maps the verbs list, pause, resume, taskstart,
 * archive and addproject to option classes, each derived from Options for the shared connection
 * and sign-in flags. Main passes each parsed verb to a handler that builds a new Controller, signs
 * in from the options and performs one operation. Handlers catch their own exceptions, print them
 * and return 2. Parse errors also return 2, and 0 means success.
 */
using CommandLine;
using System;
using System.Collections.Generic;
using DalrafenAdmin.Helpers;
using DalrafenAdmin.Models;
using System.Threading.Tasks;
using System.IO;

namespace DalrafenAdmin
{
    /// <summary>
    /// Flags shared by every verb. SignInByOptions uses UseKey to choose between configured API
    /// credentials and the User and Password given here.
    /// </summary>
    public class Options
    {
        [Option('v', "verbose", Required = false, HelpText = "Output Verbose Messages.")]
        public bool Verbose { get; set; }

        [Option('u', "user", Required = false, HelpText = "Username for authentication")]
        public string User { get; set; }

        [Option('p', "pass", Required = false, HelpText = "Password for authentication")]
        public string Password { get; set; }

        /// <summary>
        /// When set, credentials come from the APIClientId and APISecretKey settings, and -u and -p
        /// are not checked.
        /// </summary>
        [Option('k', "UseKey", Required = false, HelpText = "Use Key settings for authentication")]
        public bool UseKey { get; set; }

        [Option('s', "Server", Required = true, Default = "localhost", HelpText = "Dalrafen Server to connect to.")]
        public string Server { get; set; }

        /// <summary>
        /// Chooses https rather than http in the base URL that Controller builds.
        /// </summary>
        [Option('t',"UseSSL", Required = false, Default=false, HelpText = "Use SSL/TLS")]
        public bool UseSSL { get; set; }
    }

    [Verb("list", HelpText = "List Task Servers")]
    public class ListTaskServerOptions : Options
    {
        /// <summary>
        /// "ALL" in any letter case, or "*", selects every server; any other value is sent as a
        /// server name. Because of the default, the value is never null when omitted.
        /// </summary>
        [Value(0, HelpText = "A specific task server to list, or ALL",Default ="ALL")]
        public string SpecificServer { get; set; }
    }

    [Verb("pause", HelpText = "Pause a Task Server")]
    public class PauseTaskServerOptions : Options
    {
        [Value(0, HelpText = "A specific task server to pause, or ALL", Default = "ALL")]
        public string SpecificServer { get; set; }
    }

    [Verb("resume", HelpText = "Resume a Task Server")]
    public class ResumeTaskServerOptions : Options
    {
        [Value(0, HelpText = "A specific task server to resume, or ALL", Default = "ALL")]
        public string SpecificServer { get; set; }
    }

    [Verb("taskstart", HelpText = "Start a Task, given the task definition ID")]
    public class TaskStartOptions : Options
    {
        /// <summary>
        /// A non-numeric value fails parsing and Main returns 2.
        /// </summary>
        [Value(0, Required = true, HelpText = "The task definition ID")]
        public int TaskDefId { get; set; }
    }

    [Verb("archive", HelpText = "Archive a given project by name")]
    public class ArchiveProjectOptions : Options
    {
        [Value(0, Required = true, HelpText = "Project Name")]
        public string ProjectName { get; set; }

        [Value(1, Required = true, HelpText = "The folder to create the archive in.")]
        public string ArchiveLocation { get; set; }

        [Option(Required=false, Default=false, HelpText ="Should all artifact files for the project be included in the archive")]
        public bool IncludeArtifacts { get; set; }

        /// <summary>
        /// Passed to the server as ArchiveBackupCount without any range check.
        /// </summary>
        [Option(Required = false, Default =1, HelpText="Number of Model Backup Sets to put into the archive (-1 for all)")]
        public int BackupsToInclude { get; set; }
    }

    [Verb("addproject", HelpText="Add a project")]
    public class AddProjectOptions : Options
    {
        /// <summary>
        /// Cleaned by SwapInvalidChars before sending, so "Site:A" is created as "Site_A".
        /// </summary>
        [Value(0, Required=true, HelpText ="The name of the project")]
        public string ProjectName { get; set; }

        [Value(1, Required=false, HelpText ="Project Number")]
        public string ProjectNumber { get; set; }

        /// <summary>
        /// Values are positional, so giving a later value such as RevitVersion at position 5
        /// requires filling positions 3 and 4 first.
        /// </summary>
        [Value(2, Required=true,HelpText ="The type of project: File,RevitSever,BIM360,ProjectWise")]
        public string ProjectType { get; set; }

        [Value(3, Required = false, HelpText = "The path to the project models (File,RevitServer")]
        public string WorkingFolder { get; set; }

        [Value(4, Required=false, HelpText="BIM360 Project Name")]
        public string BIM360ProjectName { get; set; }

        [Value(5, Required = false, HelpText = "The Version Number of Revit for the project (Required for RevitServer,BIM360,ProjectWise")]
        public int RevitVersion { get; set; }

        [Value(6, Required=false, HelpText ="Template Project Name To Copy From")]
        public string TemplateProject { get; set; }

        [Value(7, Required =false, HelpText = "Is it a Secure Project (default: no)")]
        public bool SecureProject { get; set; }

        public AddProjectOptions() : base()
        {
            this.SecureProject = false;
        }
    }

    class Program
    {
        /// <summary>
        /// Each handler replaces this with a new instance, so sign-in state is never shared between
        /// handlers.
        /// </summary>
        private static Controller _Controller;
        /// <summary>
        /// Exit codes: 0 for success, 2 for parse errors or failures caught by a handler, and 1
        /// only for exceptions that escape the parser or a handler.
        /// </summary>
        static int Main(string[] args)
        {
            try
            {
                // MapResult runs the lambda matching the parsed options type. The errs branch
                // covers help output, unknown verbs and invalid values.
                return Parser.Default.ParseArguments<ListTaskServerOptions, PauseTaskServerOptions, ResumeTaskServerOptions, TaskStartOptions, ArchiveProjectOptions,AddProjectOptions>(args)
                    .MapResult(
                    (ListTaskServerOptions opts) => RunList(opts),
                    (PauseTaskServerOptions opts) => RunPause(opts),
                    (ResumeTaskServerOptions opts) => UnPause(opts),
                    (TaskStartOptions opts) => StartTask(opts),
                    (ArchiveProjectOptions opts) => RunArchive(opts),
                    (AddProjectOptions opts) => AddProject(opts),
                    errs => 2);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Unexpected error: " + ex.GetType().Name + ": " + ex.Message);
                return 1;
            }
        }

        /// <summary>
        /// Signs in, fetches all servers or the named ones, and prints them as a table.
        /// </summary>
        private static int RunList(ListTaskServerOptions opts)
        {
            try
            {
                Console.WriteLine("Listing Task Server(s)...");
                if(opts.Verbose)
                {
                    Console.WriteLine(" => Dalrafen Server: " + opts.Server);
                }
                _Controller = new Controller(opts.Server, opts.UseSSL);
                _Controller.SignInByOptions(opts);

                IList<TaskServer> lst = null;
                if (opts.SpecificServer.ToUpper() == "ALL" || opts.SpecificServer == "*")
                {
                    lst = _Controller.GetAllTaskServers();
                    
                }
                else
                {
                    lst = _Controller.GetAllTaskServers(opts.SpecificServer);
                }
                Console.WriteLine("Found " + lst.Count + " Task Server(s):");
                // Negative widths left-align each column, for example Id padded to 4 characters
                // and Server to 16.
                Console.WriteLine("{0,-4} {1,-16} {2, -25} {3, -16} {4}","Id","Server","ProcType","Version","IsPaused");
                foreach (var ts in lst)
                {
                    Console.WriteLine("{0,-4} {1,-16} {2, -25} {3, -16} {4}", ts.Id, ts.ServerName, ts.ProcessorType, ts.Version, ts.Paused);
                }
                // Waits for a key press before returning, so the output stays on screen.
                Console.ReadKey();
                return 0;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error listing task servers: " + ex.GetType().Name + ": " + ex.Message);
                return 2;
            }
        }

        /// <summary>
        /// Selects servers the same way as RunList. With no matches it returns 2 without sending
        /// any request. Otherwise it pauses each server in turn, and an exception on one stops the
        /// loop, leaving earlier servers paused.
        /// </summary>
        private static int RunPause(PauseTaskServerOptions opts)
        {
            try
            {
                Console.WriteLine("Pausing Task Server(s)...");
                _Controller = new Controller(opts.Server, opts.UseSSL);
                _Controller.SignInByOptions(opts);
                IList<TaskServer> lst = null;
                if (opts.SpecificServer.ToUpper() == "ALL" || opts.SpecificServer == "*")
                {
                    lst = _Controller.GetAllTaskServers();

                }
                else
                {
                    lst = _Controller.GetAllTaskServers(opts.SpecificServer);
                }
                Console.WriteLine("Found " + lst.Count + " Matching Task Server(s)");
                if (lst.Count==0)
                {
                    return 2;
                }
                // The suffix depends on the count: 1 prints "Server", 3 prints "Servers".
                Console.WriteLine("Pausing Task Server" + (lst.Count>1?"s":"") + "....");
                foreach(var ts in lst)
                {
                    if (opts.Verbose)
                    {
                        Console.WriteLine("  => Pausing " + ts.ServerName + "\\" + ts.ProcessorType);
                    }
                    _Controller.SetTaskServerPaused(ts,true);
                }
                Console.WriteLine("Task Server" + (lst.Count > 1 ? "s are " : " is ") + "paused.");
                return 0;
            }
            catch(Exception ex)
            {
                Console.WriteLine("Error pausing task server: " + ex.GetType().Name + ": " + ex.Message);
                return 2;
            }
           
        }

        /// <summary>
        /// Mirror of RunPause that sends Paused false instead of true.
        /// </summary>
        private static int UnPause(ResumeTaskServerOptions opts)
        {
            try
            {
                Console.WriteLine("Un-Pausing Task Server(s)...");
                _Controller = new Controller(opts.Server, opts.UseSSL);
                _Controller.SignInByOptions(opts);
                IList<TaskServer> lst = null;
                if (opts.SpecificServer.ToUpper() == "ALL" || opts.SpecificServer == "*")
                {
                    lst = _Controller.GetAllTaskServers();

                }
                else
                {
                    lst = _Controller.GetAllTaskServers(opts.SpecificServer);
                }
                Console.WriteLine("Found " + lst.Count + " Matching Task Server(s)");
                if (lst.Count == 0)
                {
                    return 2;
                }
                Console.WriteLine("Un-Pausing Task Server" + (lst.Count > 1 ? "s" : "") + "....");
                foreach (var ts in lst)
                {
                    if (opts.Verbose)
                    {
                        Console.WriteLine("  => Un-Pausing " + ts.ServerName + "\\" + ts.ProcessorType);
                    }
                    _Controller.SetTaskServerPaused(ts, false);
                }
                Console.WriteLine("Task Server" + (lst.Count > 1 ? "s are " : " is ") + "un-paused.");
                return 0;
            }
            catch(Exception ex)
            {
                Console.WriteLine("Error unpausing task server: " + ex.GetType().Name + ": " + ex.Message);
                return 2;
            }
            
        }

        /// <summary>
        /// Signs in and asks the server to start the given task definition; only a 201 reply
        /// reaches the success message.
        /// </summary>
        public static int StartTask(TaskStartOptions opts)
        {
            try
            {
                Console.WriteLine("Starting Task " + opts.TaskDefId + "...");
                if (opts.Verbose)
                {
                    Console.WriteLine(" => Dalrafen Server: " + opts.Server);
                }
                _Controller = new Controller(opts.Server, opts.UseSSL);
                _Controller.SignInByOptions(opts);
                _Controller.StartTask(opts.TaskDefId);
                Console.WriteLine("Successfully created task(s).");
                Console.ReadKey();
                return 0;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error starting task: " + ex.GetType().Name + ": " + ex.Message);
                return 2;
            }
        }
        /// <summary>
        /// The project name is cleaned after sign-in by overwriting opts.ProjectName, so
        /// Controller.AddProject receives the cleaned value.
        /// </summary>
        private static int AddProject(AddProjectOptions opts)
        {
            try
            {
                Console.WriteLine("Requesting to create project: " + opts.ProjectName);
                if (opts.Verbose)
                {
                    Console.WriteLine(" => Dalrafen Server: " + opts.Server);
                }
                _Controller = new Controller(opts.Server, opts.UseSSL);
                _Controller.SignInByOptions(opts);
                opts.ProjectName = StringHelper.SwapInvalidChars(opts.ProjectName);
                _Controller.AddProject(opts);
                Console.WriteLine("Successfully created project.");
                Console.ReadKey();
                return 0;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error when creating project: " + ex.GetType().Name + ": " + ex.Message);
                return 2;
            }
        }

        /// <summary>
        /// Signs in and requests the archive; Controller.ArchiveProject resolves the project name
        /// to an Id first.
        /// </summary>
        public static int RunArchive(ArchiveProjectOptions opts)
        {
            try
            {
                Console.WriteLine("Requesting to run archive on project: " + opts.ProjectName);

                if (opts.Verbose)
                {
                    Console.WriteLine(" => Dalrafen Server: " + opts.Server);
                }
                _Controller = new Controller(opts.Server, opts.UseSSL);
                _Controller.SignInByOptions(opts);
                _Controller.ArchiveProject(opts);
                Console.WriteLine("Successfully started archive process.");
                Console.ReadKey();
                return 0;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error starting archive: " + ex.GetType().Name + ": " + ex.Message);
                return 2;
            }
        }
    }
}
