/*
 * Exercises the hot-fix code paths that load scripts from downloaded data. Place fetches a model
 * bundle from the test server, loads it and creates it as the arrangement screen does, and can
 * change the object before Root is activated and a frame runs. Tap turns an object's world
 * position into screen pixels so that tests can touch it. Other tests check the hot-fix download
 * offer and loading a bundle from StreamingAssets.
 */
using System;
using System.IO;
using System.IO.Compression;
using common;
using UnityEngine;
using Xunit;

namespace VELDERA.Tests
{
    public class HotFixTests : ServerPlayer
    {
        /// <summary>Downloads and loads a model bundle as the arrangement screen does, then places it before the camera.</summary>
        GameObject Place(string modelId, Action<GameObject> beforeStart = null)
        {
            ArrangeObjectManager arrange = MonoSingleton<ArrangeObjectManager>.Instance;
            string url = "http://127.0.0.1:" + httpPort + "/files/models/" + modelId + ".bundle";
            ModelConfig config = new ModelConfig { modelId = modelId, modelTitle = modelId, modelType = ModelType.UnityAB, androidUrl = url };
            // Null means "not finished", so the wait can tell a callback that hasn't fired from a
            // failure.
            bool? ok = null;
            arrange.LoadABFromServer(config, _ => { }, b => ok = b);
            Assert.True(runner.WaitUntil(() => ok != null, 10) && ok == true);
            ok = null;
            arrange.LoadABFromLocal(config, null, b => ok = b);
            Assert.True(runner.WaitUntil(() => ok != null, 10) && ok == true);
            // The new object is added last to the list, so the next line reads it from the end.
            arrange.CreateObject(config);
            // What the first recognition pose does.
            GameObject placed = arrange._list_ArrangeObjects[arrange._list_ArrangeObjects.Count - 1].gameObject;
            // Runs while Root is still inactive, so changes to the model happen before it starts
            // running.
            beforeStart?.Invoke(placed);
            MonoSingleton<RecognitionManager>.Instance.Root.gameObject.SetActive(true);
            // One frame lets the activated model start.
            runner.Frames(1);
            return placed;
        }

        /// <summary>Taps the screen where the object's centre shows.</summary>
        void Tap(Transform target)
        {
            Vector3 v = Camera.main.WorldToViewportPoint(target.position);
            // Invariant formatting keeps "." as the decimal separator in any culture so that the
            // runner can parse the coordinates.
            runner.Execute(FormattableString.Invariant($"touch {v.x * Screen.width} {v.y * Screen.height}"));
        }

        [Fact]
        public void ModelBundleRunsItsHotFixClass()
        {
            runner.Open("PanelApp");
            GameObject city = Place("20213620000410");
            Assert.True(MonoSingleton<HotFixManager_new>.Instance.CheckDicAppDomain("20213620000410"));
            Animator plane = city.transform.Find("fei ji 1201").GetComponent<Animator>();
            // A touch low on the screen misses the model, so the animator's state stays empty; the
            // touch at screen centre starts the animation.
            runner.Execute("touch 540 1500");
            Assert.Equal("", plane.CurrentState);
            runner.Execute("touch 540 960");
            Assert.Equal("feji1201", plane.CurrentState);
        }

        [Fact]
        public void APlateWithoutParticlesStillSwitchesTheSceneAndResetsTheProps()
        {
            runner.Open("PanelApp");
            // Deleting the Particle child before start checks that the plate's click still works
            // without it.
            GameObject exhibit = Place("20213620000413", model => UnityEngine.Object.DestroyImmediate(model.transform.Find("ClickScene/Plate2/Particle").gameObject));
            Tap(exhibit.transform.Find("gu_anim"));
            Assert.True(exhibit.transform.Find("长城anim").gameObject.activeSelf);
            Tap(exhibit.transform.Find("ClickScene/Plate2"));
            Assert.True(exhibit.transform.Find("Scenes/Scene2").gameObject.activeSelf);
            // Switching the scene also hides the prop shown by the first tap.
            Assert.False(exhibit.transform.Find("长城anim").gameObject.activeSelf);
        }

        [Fact]
        public void CheckHotFixDownloadsAndLoadsTheOfferedDll()
        {
            EnterSelect("admin", "admin123");
            MonoSingleton<HotFixManager>.Instance.CheckHotFix();
            Assert.True(WaitShown("Canvas/TipPanel_TwoBtn1"));
            runner.Execute("click Canvas/TipPanel_TwoBtn1/Btn_Confirm");
            Assert.True(runner.WaitUntil(() => MonoSingleton<HotFixManager>.Instance.appdomain != null, 10));
            Assert.True(MonoSingleton<HotFixManager>.Instance.appdomain.LoadedTypes.ContainsKey("HotFix_Project.MyProject.CustomMade.CityTest"));
        }

        [Fact]
        public void HotFixMgrLoadsTheStreamingAssetsBundle()
        {
            // The archive is written before Instance is read, so the file is already in place when
            // the manager loads it.
            using (ZipArchive zip = ZipFile.Open(Path.Combine(Application.streamingAssetsPath, "hotfix"), ZipArchiveMode.Create))
            {
                foreach (string file in new[] { "HotFix_Project.dll", "HotFix_Project.pdb" }) zip.CreateEntryFromFile(Path.Combine(AppContext.BaseDirectory, file), file);
            }
            Assert.True(MonoSingleton<HotFixMgr>.Instance.appdomain.LoadedTypes.ContainsKey("HotFix_Project.CustomMade.visibleModel"));
        }
    }
}
