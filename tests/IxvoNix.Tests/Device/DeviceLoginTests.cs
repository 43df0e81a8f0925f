using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using IxvoNix.Core.Helpers;
using IxvoNix.Device;
using Xunit;

namespace IxvoNix.Tests.Device
{
    /// <summary>
    /// Job 2 on the phone: the launcher's login screen of a phone that has signed in before
    /// (FirstUse done, signed out), against the server on a free loopback port.
    /// </summary>
    public class DeviceLoginTests : IDisposable
    {
        private readonly string _home = Path.Combine(Path.GetTempPath(), "ixvonix-device-" + Guid.NewGuid());
        private readonly string _oldHome = Environment.GetEnvironmentVariable("HOME");
        private readonly Phone _phone;

        public DeviceLoginTests()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Directory.CreateDirectory(_home);
            Environment.SetEnvironmentVariable("HOME", _home);
            SettingsHelper.FirstUse = false;
            SettingsHelper.WebService = "http://127.0.0.1:" + port;
            _phone = Phone.Start(port, _home);
        }

        public void Dispose()
        {
            _phone.Stop();
            Environment.SetEnvironmentVariable("HOME", _oldHome);
            Directory.Delete(_home, true);
        }

        [Fact]
        public void Login_ShowsErrors_HidesKeyboardOnSwipe_AndOpensMainScreen()
        {
            Assert.StartsWith("== LoginActivity", _phone.Screen());

            Assert.Contains("textViewError TextView \"Please enter email and password.\"", _phone.Run("tap btnLogin"));

            Assert.Contains("keyboard shown", _phone.Run("type editTextUsername anna@ixvonix.test"));
            Assert.DoesNotContain("keyboard shown", _phone.Run("swipe down"));

            _phone.Run("type editTextPassword wrong");
            var wrong = _phone.Run("tap btnLogin");
            Assert.Contains("textViewError TextView \"Email or password is not correct.\"", wrong);
            Assert.DoesNotContain("btnLogin Button \"Login\" [disabled]", wrong);

            _phone.Run("type editTextPassword anna123");
            var main = _phone.Run("tap btnLogin");
            Assert.StartsWith("== MainActivity", main);
            Assert.Contains("tabs TabLayout [Alarm] Passive alarm Inbox", main);
        }
    }
}
