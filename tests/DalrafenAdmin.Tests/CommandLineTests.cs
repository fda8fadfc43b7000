using System.Reflection;
using DalrafenAdmin;
using Xunit;

namespace DalrafenAdmin.Tests
{
    /// <summary>
    /// Runs the tool's own Main as the command line would, and checks its exit codes.
    /// </summary>
    public class CommandLineTests
    {
        internal static int Run(params string[] args)
        {
            MethodInfo main = typeof(Options).Assembly.EntryPoint;
            return (int)main.Invoke(null, new object[] { args });
        }

        [Fact]
        public void MissingRequiredServerOptionExitsWithTwo()
        {
            Assert.Equal(2, Run("list"));
        }

        [Fact]
        public void SignInWithoutCredentialsOrKeyIsAHandledError()
        {
            // Neither -u/-p nor -k: the sign-in step refuses before any call to the server.
            Assert.Equal(2, Run("pause", "ALL", "-s", "127.0.0.1:1"));
        }
    }
}
