/*
 * Checks LoginValidation's login form rules at their boundaries. An IPv4 octet of 256 is refused
 * while a dotted host name passes. Ports 1 and 65535 pass while 0 and 65536 fail. An empty
 * username and a 65536-character username or password are refused.
 */
using Xunit;

using sheep.src.Windows.Controls;

namespace sheep.Tests
{
    public class LoginValidationTests
    {
        [Fact]
        public void LoginFormRules()
        {
            // address: IPv4 or host name
            Assert.True(LoginValidation.EvaluateIpAddress("10.20.30.40"));
            Assert.True(LoginValidation.EvaluateIpAddress("transmitter.example.com"));
            Assert.False(LoginValidation.EvaluateIpAddress("10.20.30.256"));

            // port bounds
            Assert.False(LoginValidation.EvaluatePort(0));
            Assert.True(LoginValidation.EvaluatePort(1));
            Assert.True(LoginValidation.EvaluatePort(65535));
            Assert.False(LoginValidation.EvaluatePort(65536));

            // username and password lengths
            Assert.False(LoginValidation.EvaluateUsername(""));
            Assert.False(LoginValidation.EvaluateUsername(new string('u', 65536)));
            Assert.False(LoginValidation.EvaluatePassword(new string('p', 65536)));
        }
    }
}
