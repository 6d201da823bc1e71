using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace VELDERA.Tests
{
    public class NavigationTests : ServerPlayer
    {
        /// <summary>Logs in on the navigation view, enters the mall and opens floor 1 until localisation is done.</summary>
        void OpenFloorOne()
        {
            runner.Open("Navigation");
            foreach (string line in new[] { "click setButton", "type ipInput 127.0.0.1", "type portInput " + httpPort, "click confrimButton",
                "type userName admin", "type passWorld admin123", "click enter" })
            {
                runner.Execute(line);
            }
            Assert.True(WaitShown("Btn_Enter"));
            runner.Execute("click Btn_Enter");
            runner.Execute("click Canvas/FloorBackGround/Floors/FloorBtn(Clone)");
            Assert.True(runner.WaitUntil(() => InitialPosition.Instance.GetStatPoint() == new Vector2(256, 448) && ARNavigation_UIInput.Instance.getStoreInfo().Count == 2, 10));
        }

        static void Near(Vector3 expected, Vector3 actual) { Assert.True((expected - actual).magnitude < 0.01f, expected + " != " + actual); }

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
    }
}
