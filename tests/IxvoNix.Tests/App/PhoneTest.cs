using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using IxvoNix.Device;
using Xunit;

namespace IxvoNix.Tests.App
{
    /// <summary>
    /// Base of the app's tests: a phone (the device runtime) with a fresh data folder and its own
    /// backend on a free loopback port, driven by the device's commands as a user types them.
    /// Seeded users: anna and ben share the group "Night shift", carl has none.
    /// </summary>
    public abstract class PhoneTest : IDisposable
    {
        protected readonly Phone Phone;
        protected readonly string Server;
        private readonly HttpClient _operator = new HttpClient();

        protected PhoneTest()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Server = "http://127.0.0.1:" + port;
            Phone = Phone.Start(port, Path.Combine(Path.GetTempPath(), "ixvonix-phone-" + Guid.NewGuid()));
        }

        public void Dispose()
        {
            Phone.Stop();
            Directory.Delete(Phone.DataFolder, true);
        }

        /// <summary>Runs the commands in turn and returns the last screen; a failed command fails the test.</summary>
        protected string Run(params string[] commands)
        {
            var screen = "";
            foreach (var command in commands)
            {
                screen = Phone.Run(command);
                Assert.False(screen.StartsWith("! "), command + "\n" + screen);
            }
            return screen;
        }

        /// <summary>First login with the server address and the user's credentials.</summary>
        protected string FirstLogin(string user, string password = null) =>
            Run("type first_txtService " + Server, "type first_txtUsername " + user + "@ixvonix.test",
                "type first_txtPassword " + (password ?? user + "123"), "tap first_btnLogin");

        /// <summary>First login, then the work schedule setup (08:00-17:00, Monday), then the main screen with its permission dialogs answered yes.</summary>
        protected string LoginToMain(string user)
        {
            FirstLogin(user);
            return Run("tap btnFrom", "time 08:00", "tap btnTo", "time 17:00", "tap btnNext", "tap cbMonday", "tap btnFinish", "dialog 1", "dialog 1");
        }

        /// <summary>Waits for the screen work that the app runs off the UI thread (Task.Run, timers) to show the text.</summary>
        protected string Until(string text)
        {
            for (int i = 0; i < 50 && !Phone.Screen().Contains(text); i++)
                Thread.Sleep(200);
            var screen = Phone.Screen();
            Assert.Contains(text, screen);
            return screen;
        }

        /// <summary>A call to the backend: the operator's routes, or the REST api with a user's token.</summary>
        protected string Backend(string method, string path, string json = null, string user = null)
        {
            var request = new HttpRequestMessage(new HttpMethod(method), Server + path);
            if (json != null)
                request.Content = new StringContent(json, Encoding.UTF8, "application/json");
            if (user != null)
            {
                var login = _operator.PostAsync(Server + "/api/jwt", new StringContent("{\"username\":\"" + user + "@ixvonix.test\",\"password\":\"" + user + "123\"}", Encoding.UTF8, "application/json")).Result;
                var token = Newtonsoft.Json.Linq.JObject.Parse(login.Content.ReadAsStringAsync().Result)["access_token"].ToString();
                request.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", token);
            }
            return _operator.SendAsync(request).Result.Content.ReadAsStringAsync().Result;
        }
    }
}
