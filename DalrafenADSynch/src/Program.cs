/*
 * Entry point: loads the XML synch config, checks the LDAP directory connection, then runs one
 * Controller synch; any exception is logged and returns 3.
 */
using System;
using log4net;
using log4net.Config;

namespace DalrafenADSynch {
    class Program {
        private static readonly ILog _Log = LogManager.GetLogger(typeof(Program));

        /// <summary>
        /// DalrafenADSynch &lt;config.xml&gt;: synchs the directory's users into Dalrafen.
        /// Exit codes: 0 ok, 2 no config file given, 3 exception.
        /// </summary>
        static int Main(string[] args) {
            // log4net is configured before anything logs.
            BasicConfigurator.Configure();
            if ( args.Length < 1 ) {
                Console.WriteLine("Usage: DalrafenADSynch <synch config file (xml)>");
                return 2;
            }
            try {
                var config = SynchConfigModel.Load(args[0]);
                // The using disposes the LDAPProvider even when Synch throws; TestConnection runs
                // first, so an unreachable directory fails before sign-in.
                using ( var directory = new LDAPProvider(config) ) {
                    directory.TestConnection();
                    new Controller(config, directory).Synch();
                }
                _Log.Info("Synch complete.");
                return 0;
            } catch ( Exception ex ) {
                _Log.Error("Synch failed: " + ex.GetType().Name + ": " + ex.Message, ex);
                return 3;
            }
        }
    }
}
