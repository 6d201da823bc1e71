using Microsoft.AspNetCore.Builder;
using UnityEngine;

namespace VELDERA.Tests
{
    /// <summary>A test player with the local server running in-process on free ports.</summary>
    public abstract class ServerPlayer : TestPlayer
    {
        protected readonly WebApplication server;
        protected readonly int httpsPort, httpPort;

        protected ServerPlayer()
        {
            server = Server.Program.Start(0, 0, null, null);
            httpsPort = Server.Program.StateOf(server).HttpsPort;
            httpPort = Server.Program.StateOf(server).HttpPort;
        }

        public override void Dispose()
        {
            base.Dispose();
            Server.Program.Stop(server);
        }

        /// <summary>Fills the login screen as the user does and presses login.</summary>
        protected void Login(string user, string password, int port = 0)
        {
            runner.Execute("click Btn_Set");
            runner.Execute("type Input_IP 127.0.0.1");
            runner.Execute("type Input_Port " + (port == 0 ? httpsPort : port));
            runner.Execute("click Button_SetConfirm");
            runner.Execute("type Input_UserName " + user);
            runner.Execute("type Input_PassWord " + password);
            runner.Execute("click Btn_Login");
        }

        /// <summary>A loopback port that nothing listens on.</summary>
        protected static int FreePort()
        {
            System.Net.Sockets.TcpListener free = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            free.Start();
            int port = ((System.Net.IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            return port;
        }

        protected bool WaitShown(string path, float seconds = 10f) { return runner.WaitUntil(() => Shown(path), seconds); }

        /// <summary>Opens the panel app and logs in up to the select screen.</summary>
        protected void EnterSelect(string user, string password)
        {
            runner.Open("PanelApp");
            Login(user, password);
            Xunit.Assert.True(WaitShown("Canvas/SelectPanel"));
            Xunit.Assert.True(runner.WaitUntil(() => Get<UnityEngine.UI.Dropdown>("Dropdown_Market").options.Count > 0, 10));
        }

        /// <summary>A user enters the activity whose layout is saved: the photo screen opens.</summary>
        protected void EnterPhotoPanel()
        {
            EnterSelect("user", "user123");
            runner.Execute("click Canvas/SelectPanel/Btn_Login");
            Xunit.Assert.True(WaitShown("Canvas/PhotoPanel"));
        }
    }
}
