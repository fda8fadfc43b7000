using AdministratorConsole.Core.Helpers;
using Xunit;

namespace AdministratorConsole.Core.Helpers.Tests
{
    public class SecurityHelperTests
    {
        // Services on other servers send the hourly service token; the central server accepts the
        // current one and refuses anything else.
        [Fact]
        public void TheCurrentServiceTokenIsAcceptedAndOthersAreNot()
        {
            Assert.True(SecurityHelper.ServiceTokenValid(SecurityHelper.GenerateServiceToken()));
            Assert.True(SecurityHelper.ServiceTokenValid(SecurityHelper.GenerateServiceToken(-1)));
            Assert.False(SecurityHelper.ServiceTokenValid(SecurityHelper.GenerateServiceToken(3)));
            Assert.False(SecurityHelper.ServiceTokenValid(null));
        }

        // A client's security token binds its user and machine: the same pair (in any case, with
        // spaces around it) passes, another user or a missing part does not.
        [Fact]
        public void ASecurityTokenHoldsOnlyForItsUserAndMachine()
        {
            var token = SecurityHelper.GenerateSecurityToken("Ada", "WORKSTATION1");

            Assert.True(SecurityHelper.SecurityTokenValid(" ada ", "workstation1", token));
            Assert.False(SecurityHelper.SecurityTokenValid("eve", "WORKSTATION1", token));
            Assert.False(SecurityHelper.SecurityTokenValid("Ada", "", token));
        }

        // Passwords sent between services are encrypted and come back unchanged.
        [Fact]
        public void AnEncryptedPasswordDecryptsToItself()
        {
            var encrypted = SecurityHelper.EncryptPassword("s3cret pass");

            Assert.NotEqual("s3cret pass", encrypted);
            Assert.Equal("s3cret pass", SecurityHelper.DecryptPassword(encrypted));
        }
    }
}
