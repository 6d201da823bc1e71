/*
 * Drives the arrangement screen end to end against the test server: each test logs in, picks a
 * map, waits for the model previews, then simulates recognition, taps and drags through the
 * runner. The helpers read everything by scene path: the preview list, the placed cube under Root
 * and toasts anywhere under the Canvas. Tests check placement and caching, the gizmo's move,
 * rotate and scale with delete, and saving a layout that another user then gets back. The last
 * test feeds the hot-fix manager a DLL with no debug symbols.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using RuntimeGizmos;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace VELDERA.Tests
{
    public class ArrangeTests : ServerPlayer
    {
        /// <summary>
        /// The id of the cube model, used both as the key of the manager's cache and as the
        /// bundle's file name under path_Ab.
        /// </summary>
        const string Cube = "20213620000401";

        static Transform Previews() { return Find("Canvas/ArrangePanel/PreviewContent").transform; }

        // Each button is put first as the list is built, so the first model (the Cube) is the last one.
        static GameObject CubeButton() { return Previews().GetChild(Previews().childCount - 1).gameObject; }

        static GameObject PlacedCube() { return Find("Root/Cube(Clone)"); }

        /// <summary>
        /// True once any Text under the Canvas shows exactly this string, so it finds a toast
        /// wherever it was put in the hierarchy.
        /// </summary>
        static bool Toast(string text) { return Find("Canvas").GetComponentsInChildren<Text>().Any(t => t.text == text); }

        /// <summary>Logs in and enters Hall B, whose map has no saved layout: the arrangement screen.</summary>
        void EnterArrangement(string user = "admin", string password = "admin123")
        {
            EnterSelect(user, password);
            // Option index 1 is the second entry of the map dropdown, the map the summary names;
            // it has no saved layout, so the arrangement screen opens.
            runner.Execute("select Dropdown_Map 1");
            runner.Execute("click Canvas/SelectPanel/Btn_Login");
        }

        GameObject RecognizeAndPlaceCube()
        {
            EnterArrangement();
            // The preview list fills asynchronously after the panel shows, so a click made right
            // after WaitShown could find no button.
            Assert.True(WaitShown("Canvas/ArrangePanel") && runner.WaitUntil(() => Previews().childCount > 0, 10));
            runner.Execute("native recognize");
            // Until recognition has run, a click only brings up a tip instead of placing a model
            // (see the first test).
            Assert.True(UIInputSimulator.Click(CubeButton()));
            Assert.True(runner.WaitUntil(() => PlacedCube() != null && PlacedCube().activeSelf, 10));
            return PlacedCube();
        }

        [Fact]
        public void ModelsAreListedAndAClickDownloadsAndPlacesOneAfterRecognition()
        {
            EnterArrangement();
            Assert.True(WaitShown("Canvas/ArrangePanel") && runner.WaitUntil(() => Previews().childCount > 0, 10));
            // One preview button per entry in the cached model list, so the count must match it
            // exactly.
            Assert.Equal(CacheManager.Instance.resourceModelList.resourceModelList.Count, Previews().childCount);
            Image thumbnail = CubeButton().transform.GetChild(0).GetComponent<Image>();
            // The thumbnail's width reaches 64 only when the downloaded image has replaced the
            // sprite the button starts with.
            Assert.True(runner.WaitUntil(() => thumbnail.sprite.texture.width == 64, 10));

            Assert.True(UIInputSimulator.Click(CubeButton()));
            Assert.Equal("请先识别!!!", Get<Text>("Canvas/TipPanel_OneBtn1/Text_Content").text);
            runner.Execute("click Canvas/TipPanel_OneBtn1/Btn_Confirm");

            runner.Execute("native recognize");
            List<float> progress = new List<float>();
            // The listener is added before the click, so every progress value reported for this
            // download is recorded.
            CubeButton().GetComponentInChildren<Slider>(true).onValueChanged.AddListener(progress.Add);
            Assert.True(UIInputSimulator.Click(CubeButton()));
            Assert.True(runner.WaitUntil(() => PlacedCube() != null && PlacedCube().activeInHierarchy, 10));
            // A finished download reports 1 as its last progress value.
            Assert.Equal(1f, progress.Last());
            Assert.Equal(new Vector3(0, 0, 1), PlacedCube().transform.position);
            Assert.True(CubeButton().GetComponentInChildren<Toggle>().isOn);
            string abconfig = File.ReadAllText(ArrangeObjectManager.Instance.path_Abconfig);
            // The path is run through the JSON serializer first so that it matches the escaped
            // form written to the config file (backslashes are doubled, for example).
            Assert.Contains(Newtonsoft.Json.JsonConvert.SerializeObject(ArrangeObjectManager.Instance.path_Ab + Cube), abconfig);

            Assert.True(UIInputSimulator.Click(CubeButton()));
            Assert.Equal("检测到已有此模型,是否重复添加?", Get<Text>("Canvas/TipPanel_TwoBtn1/Text_Content").text);
            runner.Execute("click Canvas/TipPanel_TwoBtn1/Btn_Confirm");
            // After the duplicate is confirmed a second cube sits beside the first, so Root has
            // two children.
            Assert.True(runner.WaitUntil(() => Find("Root").transform.childCount == 2, 5));
        }

        [Fact]
        public void CachedModelsAreMarkedAndLoadWithoutADownloadUntilStale()
        {
            RecognizeAndPlaceCube();
            // A fresh engine loop with the files from the first run left on disk stands in for
            // restarting the app with a filled cache.
            EngineLoop.Reset();
            EnterArrangement();
            Assert.True(WaitShown("Canvas/ArrangePanel") && runner.WaitUntil(() => Previews().childCount > 0, 10));
            Assert.True(CubeButton().GetComponentInChildren<Toggle>().isOn);
            // Child 0 holds the last model in the list, which was never downloaded, so its cache
            // mark stays off.
            Assert.False(Previews().GetChild(0).GetComponentInChildren<Toggle>().isOn);

            runner.Execute("native recognize");
            List<float> progress = new List<float>();
            CubeButton().GetComponentInChildren<Slider>(true).onValueChanged.AddListener(progress.Add);
            Assert.True(UIInputSimulator.Click(CubeButton()));
            Assert.True(runner.WaitUntil(() => PlacedCube() != null && PlacedCube().activeSelf, 10));
            // A cached bundle loads without going through the download, so the slider never
            // reports progress.
            Assert.Empty(progress);

            ArrangeObjectManager manager = ArrangeObjectManager.Instance;
            ModelConfig cube = CacheManager.Instance.resourceModelList.resourceModelList[0];
            cube.updateTime = "2022-01-01 00:00:00";
            // An update time that differs from the cached entry's makes the cached copy count as
            // stale.
            Assert.False(manager.CheckModelPATH(cube));
            // With the update time put back to the cached one, only the deleted file can make the
            // check fail.
            cube.updateTime = manager.cacheModels[Cube].updateTime;
            File.Delete(manager.path_Ab + Cube);
            Assert.False(manager.CheckModelPATH(cube));
        }

        [Fact]
        public void TapSelectsThePlacedModelThroughItsChildsColliderDragsEditItAndDeleteRemovesIt()
        {
            EnterArrangement();
            Assert.True(WaitShown("Canvas/ArrangePanel") && runner.WaitUntil(() => Previews().childCount > 0, 10));
            runner.Execute("native recognize");
            // The second preview button places the city model, which has no collider on its root;
            // the touch at screen centre must hit a child's collider and still select the root.
            runner.Execute("click Button_Preview#1");
            Assert.True(runner.WaitUntil(() => Find("Root/CityTest(Clone)") != null, 10));
            Transform city = Find("Root/CityTest(Clone)").transform;
            runner.Execute("touch 540 960");
            Assert.Same(city.gameObject, TransformGizmo.hitObj);

            runner.Execute("click Canvas/ArrangePanel/Move");
            runner.Execute("drag 540 960 740 960");
            // A 200-pixel drag at depth 1 moves the model tan(30°)·200/960 ≈ 0.577·200/960 ≈ 0.120
            // units along x, the pixel distance scaled by tan(30°) per 960 pixels.
            Assert.True(city.position == new Vector3(Mathf.Tan(30 * Mathf.Deg2Rad) * 200 / 960, 0, 1));
            runner.Execute("click Canvas/ArrangePanel/Rotate");
            Assert.Equal(TransformType.Rotate, TransformGizmo.Instance.transformType);
            runner.Execute("drag 740 960 940 960");
            // Dragging 200 pixels right turns the model by −100°, which eulerAngles reports as
            // 260.
            Assert.Equal(260f, city.eulerAngles.y, 3);
            runner.Execute("click Canvas/ArrangePanel/Scale");
            runner.Execute("drag 740 960 940 960");
            // A 200-pixel drag to the right doubles the scale; the editor test's 200-pixel drag to
            // the left halves it.
            Assert.True(city.localScale == Vector3.one * 2);

            runner.Execute("click Canvas/ArrangePanel/Delete");
            Assert.Equal("是否删除选中物体", Get<Text>("Canvas/TipPanel_TwoBtn1/Text_Content").text);
            runner.Execute("click Canvas/TipPanel_TwoBtn1/Btn_Confirm");
            // Delete only deactivates the object, and it also drops it from the manager's list and
            // clears the gizmo's selection.
            Assert.False(city.gameObject.activeSelf);
            Assert.Empty(ArrangeObjectManager.Instance._list_ArrangeObjects);
            Assert.Null(TransformGizmo.hitObj);
        }

        [Fact]
        public void SavedLayoutIsRestoredForAUserAtItsLocalPoses()
        {
            GameObject cube = RecognizeAndPlaceCube();
            // Poses are set as local values so that the test can show the restore keeps poses
            // relative to the parent.
            cube.transform.localPosition = new Vector3(0.5f, 0, 2);
            cube.transform.localRotation = Quaternion.Euler(0, 90, 0);
            cube.transform.localScale = Vector3.one * 2;
            runner.Execute("click Canvas/ArrangePanel/Save");
            runner.Execute("type Canvas/TipPanel_TwoBtn_Input1/InputField hall-b");
            runner.Execute("click Canvas/TipPanel_TwoBtn_Input1/Btn_Confirm");
            Assert.True(runner.WaitUntil(() => Toast("上传成功"), 10));
            // The server stores the name typed on save as the studio file of this map's config.
            Assert.Equal("hall-b", Server.Program.StateOf(server).FindMapConfig("20213620000101", "20213620000202").studioFileName);

            EngineLoop.Reset();
            EnterArrangement("user", "user123");
            Assert.True(runner.WaitUntil(() => PlacedCube() != null, 10));
            Transform restored = PlacedCube().transform;
            Assert.Equal(new Vector3(0.5f, 0, 2), restored.localPosition);
            Assert.Equal(90f, restored.localEulerAngles.y, 3);
            Assert.Equal(Vector3.one * 2, restored.localScale);
            // The restored layout stays hidden until recognition has made Root active.
            Assert.False(restored.gameObject.activeInHierarchy);
            runner.Execute("native recognize");
            Assert.True(restored.gameObject.activeInHierarchy);
        }

        [Fact]
        public void BundleDllWithoutPdbStillGetsItsAppDomain()
        {
            byte[] dll = File.ReadAllBytes(Path.Combine(System.AppContext.BaseDirectory, "HotFix_Project.dll"));
            // Passing null for the pdb bytes must still register an app domain under the config's
            // model id.
            HotFixManager_new.Instance.AddAppDomain(new ModelConfig { modelId = "no-pdb", modelTitle = "NoPdb" }, dll, null);
            Assert.True(HotFixManager_new.Instance.CheckDicAppDomain("no-pdb"));
        }
    }
}
