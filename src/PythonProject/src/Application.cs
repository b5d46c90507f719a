using System.IO;
using System.Net.Sockets;

using sheep.src.Control;

namespace sheep.src
{
    /// <summary>
    /// The connection to the system/transmitter: one line of text for each request and one for each answer (README)
    /// </summary>
    public static class Application
    {
        /// <summary>
        /// Both timeouts apply to every request. A read that waits longer throws IOException, and
        /// Request then drops the connection.
        /// </summary>
        private const int TIMEOUT_MS = 5000;

        private static TcpClient client;
        private static StreamReader reader;
        private static StreamWriter writer;

        public static void Connect(string ipAddress, int port)
        {
            // This runs first, so if the new TcpClient throws, client stays null and later
            // requests return null instead of going to the old transmitter.
            Close();
            TcpClient connection = new TcpClient(ipAddress, port); //throws when it cannot connect
            connection.ReceiveTimeout = TIMEOUT_MS;
            connection.SendTimeout = TIMEOUT_MS;
            reader = new StreamReader(connection.GetStream());
            writer = new StreamWriter(connection.GetStream());
            // The protocol ends each line with "\n". Without this, Windows would send "\r\n".
            writer.NewLine = "\n";
            // Each request must go out before ReadLine waits for its answer. Otherwise the read
            // would only time out.
            writer.AutoFlush = true;
            // This is set last because Request checks only client, so reader and writer must
            // already exist when it becomes non-null.
            client = connection;
        }

        public static bool Login(string username, string password)
        {
            // A failed request gives null, so this also returns false.
            return Request("LOGIN " + username + " " + password) == "OK";
        }

        public static void Logout()
        {
            // The answer to LOGOUT is not checked; the connection is closed either way.
            Request("LOGOUT");
            Close();
        }

        public static int ReadNumberOfRacks()
        {
            // A failed request reads as 0 racks.
            return RequestNumber("RACKS", 0);
        }

        public static string ReadRackVersion(int rack)
        {
            return Request("VERSION " + rack) ?? SheepConstants.UNKNOWN_VERSION;
        }

        public static string ReadBootloaderVersion(int rack)
        {
            return Request("BOOTVERSION " + rack) ?? SheepConstants.UNKNOWN_VERSION;
        }

        // 1 in bootloader mode, 0 not, -1 no answer
        public static int CheckIfRackInBootloaderMode(int rack)
        {
            return RequestNumber("BOOTMODE " + rack, -1);
        }

        public static void PutRackInBootloaderMode(int rack)
        {
            Request("BOOTENTER " + rack);
        }

        public static void TakeRackOutOfBootloaderMode(int rack)
        {
            Request("BOOTEXIT " + rack);
        }

        // 1 on, 0 off, -1 failed
        public static int IsRFOn()
        {
            return RequestNumber("RF", -1);
        }

        public static void ToggleRF(bool on)
        {
            Request(on ? "RF ON" : "RF OFF");
        }

        // The answer, or null when the request failed: no connection, an error, or no answer in time
        private static string Request(string request)
        {
            if (client == null)
                return null;

            try
            {
                writer.WriteLine(request);
                string answer = reader.ReadLine();
                if (answer == null) //the transmitter closed the connection
                    Close();
                // An "ERR" answer and no answer both give null to the caller.
                return answer == "ERR" ? null : answer;
            }
            catch (IOException)
            {
                Close(); //a late answer would be taken for the next request's
                return null;
            }
        }

        private static int RequestNumber(string request, int failed)
        {
            int number;
            // TryParse(null) is false, so any failed request gives failed. For example, "3" gives
            // 3 and "ERR" gives failed.
            return int.TryParse(Request(request), out number) ? number : failed;
        }

        private static void Close()
        {
            // reader and writer still point at the closed stream afterwards; only client == null
            // keeps Request from using them.
            if (client != null)
                client.Close();
            client = null;
        }
    }
}
