// Stand-in for the broadcast system/transmitter, a device: it listens on 127.0.0.1, speaks the program's
// line protocol (README) and keeps its state (login, RF, each rack's bootloader mode) for real.
// A faulty rack reports no versions and never enters bootloader mode.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Stubs
{
    public class Transmitter
    {
        private readonly TcpListener listener;
        private readonly string username;
        private readonly string password;
        private readonly int numberOfRacks;
        private readonly string rackVersion;
        private readonly string bootloaderVersion;
        private readonly HashSet<int> faultyRacks;

        private readonly object stateLock = new object();
        private bool rfOn = true;
        private readonly HashSet<int> racksInBootloaderMode = new HashSet<int>();

        public int Port { get { return ((IPEndPoint)this.listener.LocalEndpoint).Port; } }

        // port 0 takes a free port
        public Transmitter(int port, string username, string password, int numberOfRacks, string rackVersion, string bootloaderVersion, IEnumerable<int> faultyRacks)
        {
            this.username = username;
            this.password = password;
            this.numberOfRacks = numberOfRacks;
            this.rackVersion = rackVersion;
            this.bootloaderVersion = bootloaderVersion;
            this.faultyRacks = new HashSet<int>(faultyRacks);
            this.listener = new TcpListener(IPAddress.Loopback, port);
            this.listener.Start();
            new Thread(this.AcceptConnections) { IsBackground = true }.Start();
        }

        public static void Main(string[] args)
        {
            if (args.Length < 6)
            {
                Console.Error.WriteLine("usage: Transmitter PORT USERNAME PASSWORD RACKS RACK_VERSION BOOTLOADER_VERSION [FAULTY_RACK ...]");
                Environment.Exit(2);
            }
            Transmitter transmitter = new Transmitter(int.Parse(args[0]), args[1], args[2], int.Parse(args[3]), args[4], args[5], args.Skip(6).Select(int.Parse));
            Console.WriteLine("Transmitter listening on 127.0.0.1:" + transmitter.Port);
            Thread.Sleep(Timeout.Infinite);
        }

        private void AcceptConnections()
        {
            while (true)
            {
                TcpClient client = this.listener.AcceptTcpClient();
                new Thread(() => this.Serve(client)) { IsBackground = true }.Start();
            }
        }

        // one session a connection: it ends with LOGOUT or when the program closes the connection
        private void Serve(TcpClient client)
        {
            using (client)
            {
                StreamReader reader = new StreamReader(client.GetStream());
                StreamWriter writer = new StreamWriter(client.GetStream()) { NewLine = "\n", AutoFlush = true };
                bool loggedIn = false;
                try
                {
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        string[] words = line.Split(' ', 3);
                        if (words[0] == "LOGIN")
                        {
                            loggedIn = words.Length == 3 && words[1] == this.username && words[2] == this.password;
                            writer.WriteLine(loggedIn ? "OK" : "ERR");
                        }
                        else if (!loggedIn)
                        {
                            writer.WriteLine("ERR");
                        }
                        else if (words[0] == "LOGOUT")
                        {
                            writer.WriteLine("OK");
                            return;
                        }
                        else
                        {
                            lock (this.stateLock)
                            {
                                writer.WriteLine(this.Answer(words) ?? "ERR");
                            }
                        }
                    }
                }
                catch (IOException)
                {
                    // the program went away
                }
            }
        }

        // the answer to a request of a logged in session, or null for an error
        private string Answer(string[] words)
        {
            if (words[0] == "RACKS")
                return this.numberOfRacks.ToString();
            if (words[0] == "RF" && words.Length == 1)
                return this.rfOn ? "1" : "0";
            if (words[0] == "RF" && (words[1] == "ON" || words[1] == "OFF"))
            {
                this.rfOn = words[1] == "ON";
                return "OK";
            }

            int rack;
            if (words.Length != 2 || !int.TryParse(words[1], out rack) || rack < 1 || rack > this.numberOfRacks)
                return null;
            bool faulty = this.faultyRacks.Contains(rack);
            switch (words[0])
            {
                case "VERSION":
                    return faulty ? null : this.rackVersion;
                case "BOOTVERSION":
                    return faulty ? null : this.bootloaderVersion;
                case "BOOTMODE":
                    return this.racksInBootloaderMode.Contains(rack) ? "1" : "0";
                case "BOOTENTER":
                    if (faulty)
                        return null;
                    this.racksInBootloaderMode.Add(rack);
                    return "OK";
                case "BOOTEXIT":
                    this.racksInBootloaderMode.Remove(rack);
                    return "OK";
            }
            return null;
        }
    }
}
