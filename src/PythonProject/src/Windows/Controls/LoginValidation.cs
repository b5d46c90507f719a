/*
 * Static checks for login form input: the address must be dotted IPv4 or a domain name, the port
 * 1–65535, and username and password fall within length limits.
 */
using System.Text.RegularExpressions;

namespace sheep.src.Windows.Controls
{
    public static class LoginValidation
    {
        public static bool EvaluateIpAddress(string address)
        {
            string ipv4ValidationPattern = @"^((25[0-5]|2[0-4][0-9]|1[0-9]{2}|[1-9][0-9]?|0)\.){3}(25[0-5]|2[0-4][0-9]|1[0-9]{2}|[1-9][0-9]?|0)$";
            if (Regex.IsMatch(address, ipv4ValidationPattern))
                return true;

            string domainValidationPattern = @"^(?=.{1,253}$)(?!-)[A-Za-z0-9-]+(\.[A-Za-z0-9-]+)*(\.[A-Za-z]{2,})$";
            return Regex.IsMatch(address, domainValidationPattern);
        }

        public static bool EvaluatePort(int port)
        {
            return (port >= 1 && port <= 65535);
        }

        public static bool EvaluateUsername(string username)
        {
            return (username.Length >= 1 && username.Length <= 65535);
        }

        public static bool EvaluatePassword(string password)
        {
            // An empty password passes, so only the upper length bound can fail.
            return (password.Length >= 0 && password.Length <= 65535);
        }
    }
}
