using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace VELDERA.Tests
{
    public class NavigationTests : ServerPlayer
    {
        readonly List<string> logs = new List<string>();

        public NavigationTests() { Application.logMessageReceived += Collect; }

        public override void Dispose()
        {
            Application.logMessageReceived -= Collect;
            base.Dispose();
        }

        void Collect(string text, string stackTrace, LogType type) { lock (logs) logs.Add(type + " " + text); }

        int Logged(string part) { lock (logs) return logs.Count(l => l.Contains(part)); }

        /// <summary>Opens the navigation view and logs in as the administrator, with remember on, up to the lobby.</summary>
        void LogIn()
        {
            runner.Open("Navigation");
            foreach (string line in new[] { "click setButton", "type ipInput 127.0.0.1", "type portInput " + httpPort, "click confrimButton",
                "type userName admin", "type passWorld admin123", "click enter" })
            {
                runner.Execute(line);
            }
            Assert.True(WaitShown("Btn_Enter"));
        }

        /// <summary>Logs in on the navigation view, enters the mall and opens floor 1 until localisation is done.</summary>
        void OpenFloorOne()
        {
            LogIn();
            runner.Execute("click Btn_Enter");
            runner.Execute("click Canvas/FloorBackGround/Floors/FloorBtn(Clone)");
            Assert.True(runner.WaitUntil(() => InitialPosition.Instance.GetStatPoint() == new Vector2(256, 448) && ARNavigation_UIInput.Instance.getStoreInfo().Count == 2, 10));
        }

        static void Near(Vector3 expected, Vector3 actual) { Assert.True((expected - actual).magnitude < 0.01f, expected + " != " + actual); }

        /// <summary>Searches for Tea Shop at map pixel (128, 96), picks it and waits for the five route nodes.</summary>
        void RouteToTeaShop()
        {
            runner.Execute("type SearchLocation Tea");
            runner.Execute("click Canvas/SearchPanel/LocationScrollView/Content/LocationBtn(Clone)");
            Assert.True(runner.WaitUntil(() => DrawPath.Instance.GetVector3().Count == 5, 10));
        }

        [Fact]
        public void MapTapAsksForARouteAndTheLineFollowsTheAnswer()
        {
            OpenFloorOne();
            EngineLoop.Reset(); // a second start on the same folder takes the floor's map from the cache
            OpenFloorOne();
            runner.Execute("click ExpandBtn");
            Assert.True(runner.WaitUntil(() => !Shown("Canvas/transition"), 5)); // the login's overlay covers the map for 2 s
            // Tea Shop is at map pixel (128, 96): on the 1080-wide map image of a 512-pixel map that is x = 128 * 1080 / (512 * 0.512).
            runner.Execute("touch 527 395");
            Assert.True(runner.WaitUntil(() => Find("LineObject") != null, 10));
            Assert.Equal("128 96", DrawPath.DesUPload);

            // The stand-in walks from StartPos (256, 448) to Des in five steps; pixel p lies on the plane at (p / 512 * 10 - 5) * -1,
            // drawn from the plane's position (0, -100, 0) minus that, and in metres at (p - start) * 0.041538.
            LineRenderer line = Get<LineRenderer>("LineObject");
            Assert.Equal(5, line.positionCount);
            Near(new Vector3(-0.5f, -100f, 2.375f), line.GetPosition(0));
            Near(new Vector3(-2.5f, -100f, -3.125f), line.GetPosition(4));
            Near(new Vector3(-5.317f, 0f, -14.621f), DrawPath.Instance.GetVector3()[4]);
            Assert.Equal("Tea Shop", Get<InputField>("SearchLocation").text);
            Assert.True(Shown("Canvas/Route"));
        }

        [Fact]
        public void ACommaLocaleReadsTheStorePositionsAndTheArrival()
        {
            // Tea Shop sits a fraction off its pixel; the server writes "128.4" whatever the device's locale.
            JObject tea = (JObject)Server.Program.StateOf(server).Data.navigation.stores.First(s => (string)s["business"]["businessName"] == "Tea Shop");
            tea["axisX"] = "128.4";
            tea["axisY"] = "96.4";
            CultureInfo culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                OpenFloorOne();
                runner.Execute("click ExpandBtn");
                Assert.True(runner.WaitUntil(() => !Shown("Canvas/transition"), 5));
                runner.Execute("touch 527 395");
                Assert.True(runner.WaitUntil(() => Find("LineObject") != null, 10));
                Assert.Equal("128.4 96.4", DrawPath.DesUPload);
                runner.Execute("click StartNavigationBtn");
                runner.Execute("camera at -5.3 0 -14.6");
                Assert.True(WaitShown("Canvas/DesNoticePanel"));
            }
            finally { CultureInfo.CurrentCulture = culture; }
        }

        [Fact]
        public void LoginToArrivalAndBackToTheLobby()
        {
            OpenFloorOne();
            Assert.Equal("120米", Get<Text>("Distance").text);
            Assert.Equal(new[] { "F1", "F2" }, Find("Canvas/Floors1").GetComponentsInChildren<Text>().Select(t => t.text));
            Assert.Equal(512, Get<MeshRenderer>("MinimapPlane").material.mainTexture.width);
            Assert.Contains("floor-1.png", File.ReadAllText(Path.Combine(Application.persistentDataPath, "cacheNavigationMapsPath.json")));
            Near(new Vector3(0, 0, -3.75f), Find("MinimapPlane/StartPoint").transform.localPosition);

            runner.Execute("type SearchLocation Book");
            runner.Execute("click Canvas/SearchPanel/LocationScrollView/Content/LocationBtn(Clone)");
            Assert.True(runner.WaitUntil(() => DrawPath.Instance.GetVector3().Count == 5, 10));
            // A search after a pick shows the list again, with the new results alone; the second route replaces the first.
            runner.Execute("type SearchLocation Shop");
            Assert.Equal(new[] { "Tea Shop", "Book Shop" }, Find("Canvas/SearchPanel/LocationScrollView/Content").GetComponentsInChildren<Text>().Select(t => t.text));
            runner.Execute("click Canvas/SearchPanel/LocationScrollView/Content/LocationBtn(Clone)");
            Assert.True(runner.WaitUntil(() => DrawPath.Instance.GetVector3().Last().x < 0, 10));
            Assert.Equal(5, Get<LineRenderer>("LineObject").positionCount);

            runner.Execute("click StartNavigationBtn");
            runner.Execute("plane 0 -1.4 0");
            Assert.Equal(new[] { "Arrow(Clone)", "Arrow(Clone)", "Arrow(Clone)", "Arrow(Clone)", "Goal(Clone)" }, arplanetest.Instance.GetGameObjects().Select(g => g.name));
            Near(new Vector3(-5.317f, -1.4f, -14.621f), arplanetest.Instance.GetGameObjects()[4].transform.position);

            runner.Execute("camera at -5.3 0 -14.6");
            Assert.True(WaitShown("Canvas/DesNoticePanel"));
            // The self-location marker follows the camera: (-5.3, -14.6) m from the start pixel (256, 448) is pixel (128.4, 96.5).
            Assert.True(Find("Canvas/MapImage/LocationImage").activeSelf);
            Near(new Vector3(2.492f, 0, 3.115f), Navigation.Instance.getCurrentPos());

            runner.Execute("click ExitNavigationBtn");
            runner.Execute("click ConfirmBtn");
            Assert.False(Shown("Canvas/NavigationPanel"));
            Assert.True(WaitShown("Btn_Enter"));

            // Entering again and picking floor 2 lists that floor's store.
            Assert.True(runner.WaitUntil(() => !Shown("Canvas/transition"), 5));
            runner.Execute("click Btn_Enter");
            runner.Execute("click Canvas/FloorBackGround/Floors/FloorBtn(Clone)#2");
            Assert.True(runner.WaitUntil(() => ARNavigation_UIInput.Instance.getStoreInfo().Count == 1 && Shown("SearchLocation"), 10));
            runner.Execute("type SearchLocation Shop");
            Assert.Equal(new[] { "Toy Shop" }, Find("Canvas/SearchPanel/LocationScrollView/Content").GetComponentsInChildren<Text>().Select(t => t.text));
        }

        [Fact]
        public void RememberedLoginKeepsTheNameButNotThePassword()
        {
            LogIn();
            Assert.Equal("admin", PlayerPrefs.GetString("name"));
            Assert.False(PlayerPrefs.HasKey("password"));

            EngineLoop.Reset();
            runner.Open("Navigation");
            Assert.Equal("admin", Get<InputField>("userName").text);
            Assert.Equal("", Get<InputField>("passWorld").text);
            Assert.Equal(httpPort.ToString(), Get<InputField>("portInput").text);
        }

        [Fact]
        public void AnEmptyPortStopsTheLoginAtItsTip()
        {
            runner.Open("Navigation");
            foreach (string line in new[] { "click setButton", "type ipInput 127.0.0.1", "click confrimButton", "click tipButton",
                "type userName admin", "type passWorld admin123", "click enter" })
            {
                runner.Execute(line);
            }
            Assert.Equal("端口号未输入", Get<Text>("Canvas/tipInterface/tip").text);
            runner.Wait(2);
            Assert.Equal(0, Logged("FormatException"));
            Assert.True(Shown("Canvas/loginInterface"));
        }

        [Fact]
        public void LeavingAVenueASecondTimeReloadsTheLobbyOnce()
        {
            OpenFloorOne();
            for (int i = 0; i < 2; i++)
            {
                runner.Execute("click ExitNavigationBtn");
                int before = Logged("getArNvigationMapInfo url");
                runner.Execute("click ConfirmBtn");
                Assert.Equal(before + 1, Logged("getArNvigationMapInfo url"));
                Assert.True(WaitShown("Btn_Enter"));
                Assert.True(runner.WaitUntil(() => !Shown("Canvas/transition"), 5));
                runner.Execute("click Btn_Enter");
            }
        }

        [Fact]
        public void TheServerHeadingInDegreesTurnsTheArrowRoute()
        {
            Server.Program.StateOf(server).Data.algorithm.rotation = 90;
            OpenFloorOne();
            RouteToTeaShop();
            // Tea Shop lies (-128, -352) pixels from the start; turned a quarter turn that is (-352, 128) pixels, in metres (-14.621, 5.317).
            Near(new Vector3(-14.621f, 0f, 5.317f), DrawPath.Instance.GetVector3()[4]);

            runner.Execute("click StartNavigationBtn");
            runner.Execute("camera at -14.6 0 5.3");
            Assert.True(WaitShown("Canvas/DesNoticePanel"));
        }

        [Fact]
        public void TheServerCorrectionMovesTheSelfMarker()
        {
            OpenFloorOne();
            RouteToTeaShop();
            runner.Execute("click StartNavigationBtn");
            // One metre to the right is 24 pixels on the map: the marker moves off the start point (0, 0, -3.75) on the plane.
            runner.Execute("camera at 1 0 0");
            Assert.True(runner.WaitUntil(() => Navigation.Instance.getCurrentPos().x < -0.4f, 5));
            // The stand-in's next answer puts the user at the start point, which is within 50 pixels, so the marker goes back there.
            Assert.True(runner.WaitUntil(() => (Navigation.Instance.getCurrentPos() - new Vector3(0, 0, -3.75f)).magnitude < 0.01f, 20));
        }

        [Fact]
        public void DraggingTheMapMovesItWithTheFinger()
        {
            OpenFloorOne();
            runner.Execute("click ExpandBtn");
            Vector3 before = Find("Canvas/MapImage").transform.localPosition;
            // 0.04 map units per screen pixel: 200 pixels to the left move the map 8 units.
            runner.Execute("drag 900 1000 700 1000");
            Near(before + new Vector3(-8f, 0, 0), Find("Canvas/MapImage").transform.localPosition);
        }

        [Fact]
        public void OlderFlowArrowFacesARouteThatRunsAlongTheMapX()
        {
            DrawPath.DesUPload = null; // no route was planned on the newer screen
            // Eastward from (256, 448) to (512, 448.01): the first segment runs straight (180 degrees), the second rises by 0.01 (-179.99).
            Server.Program.StateOf(server).Data.algorithm.destination = new List<double> { 512, 448.01 };
            runner.Open("NavigationOld");
            Object.FindObjectOfType<AppController>().locUrl = "http://127.0.0.1:" + httpPort + "/algorithm/api/loc";
            runner.Execute("click SelectDes");
            runner.Execute("click RealNav");
            runner.Execute("frames 2");
            Assert.Equal(270f, Find("Arrow(Clone)").transform.eulerAngles.y, 1);
            Assert.True(runner.WaitUntil(() => Mathf.Abs(Find("Arrow(Clone)").transform.eulerAngles.y - 90f) < 0.1f, 5));
        }
    }
}
