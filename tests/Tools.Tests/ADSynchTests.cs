/*
 * Tests the directory synch against a local slapd that the LocalDirectory fixture sets up once for
 * the class, and every test shares the synch config it loads. Reads go through LDAPProvider, rule
 * merging through Controller.GetUserRules and SynchConfigItemUser.Merge, and the sign-in test
 * captures the SOAP request that Synch sends by planting a Security client in ServiceFactory's
 * private cache. The config object is shared, so changes one test makes to it are seen by the
 * tests that run after it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.Threading.Tasks;
using System.Xml.Linq;
using DalrafenADSynch;
using DalrafenADSynch.AdminService;
using DalrafenADSynch.SecurityService;
using Xunit;

namespace Tools.Tests
{
    /// <summary>
    /// Starts the local slapd of DalrafenADSynch/ldap/setup-local.sh (Debian's slapd) with its
    /// sample users, and reads the part's own config file.
    /// </summary>
    public class LocalDirectory
    {
        public SynchConfigModel Config { get; }

        public LocalDirectory()
        {
            var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            // Walks up from the test output folder until a parent contains DalrafenADSynch; if
            // none does, dir becomes null and the loop throws instead of ending.
            while (!Directory.Exists(Path.Combine(dir.FullName, "DalrafenADSynch"))) { dir = dir.Parent; }
            var ldap = Path.Combine(dir.FullName, "DalrafenADSynch", "ldap");
            // Runs the script with sh and waits for it; a nonzero exit fails fixture construction,
            // so every test in the class fails before it touches the directory.
            using (var setup = Process.Start(new ProcessStartInfo("sh", Path.Combine(ldap, "setup-local.sh")) { UseShellExecute = false }))
            {
                setup.WaitForExit();
                Assert.Equal(0, setup.ExitCode);
            }
            // The config is loaded only after the directory has been set up, and the same instance
            // is handed to every test.
            Config = SynchConfigModel.Load(Path.Combine(ldap, "synch-config.xml"));
        }
    }

    /// <summary>
    /// 029: users read from the directory through LDAPProvider, and the synch rules merged per user.
    /// </summary>
    public class ADSynchTests : IClassFixture<LocalDirectory>
    {
        private readonly SynchConfigModel _config;

        public ADSynchTests(LocalDirectory directory)
        {
            _config = directory.Config;
        }

        [Fact]
        public void ReadsTheDirectoryUsersThatHaveAnEmailAddress()
        {
            using (var ldap = new LDAPProvider(_config))
            {
                // Ordering by UserId makes the comparison independent of the order in which the
                // server returns entries.
                var users = ldap.GetUsers("(objectClass=inetOrgPerson)").OrderBy(u => u.UserId).ToList();

                Assert.Equal(new[] { "asmith", "jdoe" }, users.Select(u => u.UserId));
                Assert.Equal("Anna", users[0].FirstName);
                Assert.Equal("Smith", users[0].LastName);
                Assert.Equal("asmith@dalrafen.example", users[0].Email);
            }
        }

        [Fact]
        public void AFilterThatMatchesNobodyGivesNoUsers()
        {
            using (var ldap = new LDAPProvider(_config))
            {
                // A filter that matches nothing yields null rather than an empty list, so callers
                // must check for null before enumerating.
                Assert.Null(ldap.GetUsers("(&(objectClass=inetOrgPerson)(uid=nobody))"));
            }
        }

        [Fact]
        public void RulesAreMergedPerUserAndTheHigherProjectRoleWins()
        {
            // Edits the shared fixture config in place: Design applies to P1 and P2, every other
            // item only to P2, and ApplyToAllProjects is off so these lists decide which projects
            // each rule touches.
            foreach (var item in _config.SynchItems)
            {
                item.ApplyToAllProjects = false;
                item.ApplySelectedProjects = item.Name == "Design" ? new List<string> { "P1", "P2" } : new List<string> { "P2" };
            }
            using (var ldap = new LDAPProvider(_config))
            {
                // GetUserRules reads the users through the provider and merges all matching items
                // into one rule per user id.
                var rules = new Controller(_config, ldap).GetUserRules();

                Assert.Equal(new[] { "asmith", "jdoe" }, rules.Keys.OrderBy(k => k));
                var anna = rules["asmith"];
                // asmith matches both items, so the merged name joins them in order with a comma;
                // P1 comes only from Design at Standard, and on P2, where both apply, the higher
                // role Coordinator is kept.
                Assert.Equal("Design,BIM Managers", anna.Name);
                Assert.Equal(SynchConfigItemUser.AccessTypeEnum.Standard, anna.AccessRules["P1"]);
                Assert.Equal(SynchConfigItemUser.AccessTypeEnum.Coordinator, anna.AccessRules["P2"]);
                Assert.True(anna.SetGlobalProjectCoordYes);
                Assert.Equal(new[] { "Design" }, anna.AssignedGroups);
                Assert.False(rules["jdoe"].SetGlobalProjectCoordYes);
            }
        }

        // Synch signs in to 009's Security first, with the config's password encrypted as
        // Security decrypts it (its helper and key). The sign-in request is read where 009 would
        // answer it: the config names no port, so 029's Security client is pointed at this one.
        // Security's answer and all that follows lie behind 009's licence check.
        [Fact]
        public void SynchSignsInWithThePasswordEncryptedAsSecurityDecryptsIt()
        {
            // Binding to port 0 lets the OS pick a free port, and stopping the listener releases
            // it so HttpListener can claim the same number.
            var free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            // Accepts exactly one request on a worker thread, keeps its SOAP body, and answers 503
            // so the client call fails and Synch goes no further than sign-in.
            var signIn = Task.Run(() =>
            {
                var context = listener.GetContext();
                var body = XDocument.Load(context.Request.InputStream);
                context.Response.StatusCode = 503;
                context.Response.Close();
                return body;
            });
            // Reaches ServiceFactory's private static cache by reflection and fills it with one
            // client, keyed by DalrafenServer joined to the UseSSL value, that posts to the
            // listener.
            var cache = typeof(Controller).Assembly.GetType("DalrafenADSynch.ServiceFactory").GetField("_SecurityCache", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic);
            cache.SetValue(null, new Dictionary<string, SecuritySoapClient> { { _config.DalrafenServer + _config.UseSSL, new SecuritySoapClient(new BasicHttpBinding(), new EndpointAddress("http://127.0.0.1:" + port + "/CentralServerWebServices/Security.asmx")) } });
            try
            {
                using (var ldap = new LDAPProvider(_config))
                {
                    // Any exception passes, since the 503 reply makes the sign-in call throw.
                    Assert.ThrowsAny<Exception>(() => new Controller(_config, ldap).Synch());
                }
            }
            finally
            {
                // Clearing the cache in finally keeps later code from reusing a client aimed at
                // the closed listener.
                cache.SetValue(null, null);
                listener.Close();
            }

            // Result blocks until the request has been read; matching on the local name ignores
            // the SOAP namespace, and Single fails if the request has no password element or more
            // than one.
            string sent = signIn.Result.Descendants().Single(e => e.Name.LocalName == "password").Value;
            Assert.NotEqual(_config.DalrafenPassword, sent);
            // The sent value must differ from the plain password yet decrypt back to it with
            // Security's helper, which shows that it was encrypted rather than sent as is.
            Assert.Equal(_config.DalrafenPassword, Dalrafen.Tasks.Helpers.EncryptionHelper.Decrypt(sent, "ENCRYPTION_KEY_PLACEHOLDER", true));
        }

        [Fact]
        public void AConflictingNoKeepsTheGlobalRoleAndWarns()
        {
            var user = new DirectoryUser { UserId = "jdoe" };
            var rule = new SynchConfigItemUser(new SynchConfigItem { Name = "Admins", SetGlobalAdminYes = true }, user);

            // Merging an item that says No to a role the rule already sets to Yes is a conflict:
            // Merge returns one warning and keeps Yes, so SetGlobalRoles still gives Administrator
            // as the only global role.
            var warnings = rule.Merge(new SynchConfigItem { Name = "Staff", SetGlobalAdminNo = true });
            var webUser = new WebUser();
            Controller.SetGlobalRoles(webUser, rule);

            Assert.Single(warnings);
            Assert.Equal(new List<WebUserRole> { WebUserRole.Administrator }, webUser.GlobalRoles);
        }

        // A rule that turns group membership on without listing groups (no AssignedGroups in the
        // config) merges into a user's rules with groups and into one without.
        [Fact]
        public void ARuleWithGroupMembershipButNoGroupsMerges()
        {
            var user = new DirectoryUser { UserId = "asmith" };
            var design = new SynchConfigItemUser(new SynchConfigItem { Name = "Design", SetGroupMembership = true, AssignedGroups = new List<string> { "Design" } }, user);
            var staff = new SynchConfigItemUser(new SynchConfigItem { Name = "Staff" }, user);

            // design keeps its own group list, and staff, which had none, turns membership on with
            // an empty list rather than null, which Assert.Empty needs.
            design.Merge(new SynchConfigItem { Name = "Leads", SetGroupMembership = true });
            staff.Merge(new SynchConfigItem { Name = "Leads", SetGroupMembership = true });

            Assert.Equal(new[] { "Design" }, design.AssignedGroups);
            Assert.True(staff.SetGroupMembership);
            Assert.Empty(staff.AssignedGroups);
        }
    }
}
