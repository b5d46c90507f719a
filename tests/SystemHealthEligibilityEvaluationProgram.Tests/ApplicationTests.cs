/*
 * Runs Application against a Transmitter stub on a free loopback port. xunit builds a new class
 * instance, and so a new stub, for each test, so RF and bootloader state start fresh every time.
 * The stub has three racks and rack 3 is faulty, so both answered and refused requests are
 * checked. Refused requests come back as UNKNOWN_VERSION, 0 or -1, while an unreachable port makes
 * Connect throw.
 */
using System.Net;
using System.Net.Sockets;
using Xunit;

using sheep.src;
using sheep.src.Control;
using Stubs;

namespace sheep.Tests
{
    // Application is static: its tests stay in this one class, which xunit runs one test at a time
    public class ApplicationTests
    {
        private readonly Transmitter transmitter = new Transmitter(0, "operator", "on air", 3, "2.1.0", "1.0.3", new[] { 3 });

        private void LogIn()
        {
            Application.Connect("127.0.0.1", this.transmitter.Port);
            Assert.True(Application.Login("operator", "on air"));
        }

        [Fact]
        public void LogIn_RefusesWrongCredentialsAndUnreachableTransmitter()
        {
            Application.Connect("127.0.0.1", this.transmitter.Port);
            Assert.False(Application.Login("operator", "off air"));
            // After the failed login the stub answers ERR to RACKS; Request turns ERR into null,
            // and RequestNumber falls back to 0. The connection stays open, so the next login uses
            // the same session.
            Assert.Equal(0, Application.ReadNumberOfRacks());
            Assert.True(Application.Login("operator", "on air"));

            // Binding to port 0 and stopping at once yields a port that nothing is listening on
            // when Connect tries it.
            TcpListener freed = new TcpListener(IPAddress.Loopback, 0);
            freed.Start();
            int port = ((IPEndPoint)freed.LocalEndpoint).Port;
            freed.Stop();
            Assert.Throws<SocketException>(() => Application.Connect("127.0.0.1", port));
        }

        [Fact]
        public void RackReads_GoodRackCyclesBootloaderModeFaultyRackDoesNot()
        {
            this.LogIn();
            Assert.Equal(3, Application.ReadNumberOfRacks());
            Assert.Equal("2.1.0", Application.ReadRackVersion(1));
            Assert.Equal("1.0.3", Application.ReadBootloaderVersion(1));

            Assert.Equal(0, Application.CheckIfRackInBootloaderMode(1));
            Application.PutRackInBootloaderMode(1);
            Assert.Equal(1, Application.CheckIfRackInBootloaderMode(1));
            Application.TakeRackOutOfBootloaderMode(1);
            Assert.Equal(0, Application.CheckIfRackInBootloaderMode(1));

            Assert.Equal(SheepConstants.UNKNOWN_VERSION, Application.ReadRackVersion(3));
            Assert.Equal(SheepConstants.UNKNOWN_VERSION, Application.ReadBootloaderVersion(3));
            Application.PutRackInBootloaderMode(3);
            // The faulty rack refuses BOOTENTER, but BOOTMODE still answers for it, so the result
            // is 0 rather than -1.
            Assert.Equal(0, Application.CheckIfRackInBootloaderMode(3));
        }

        [Fact]
        public void RF_TurnsOff()
        {
            this.LogIn();
            Assert.Equal(1, Application.IsRFOn());
            Application.ToggleRF(false);
            Assert.Equal(0, Application.IsRFOn());
        }

        [Fact]
        public void Logout_LaterRequestsFail()
        {
            this.LogIn();
            Application.Logout();
            // Logout closes the client after LOGOUT, so Request returns null without sending, and
            // IsRFOn gives -1.
            Assert.Equal(-1, Application.IsRFOn());
        }
    }
}
