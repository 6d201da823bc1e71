/*
 * Runs the editor scene's login, arrangement, photo, barrage and upload flows against the test
 * server, sending each step to the runner as a text command. Before each test the constructor
 * clears the statics of four process-wide singletons, because they would otherwise keep their
 * state from the previous test. Most tests call Enter first, which logs in and opens the
 * arrangement UI; Models is the path prefix of the model buttons, and Root is the parent that
 * placed models go under. The tests check undo and redo across add and delete, layout save and
 * restore, failed logins, loads retried after a missing or empty archive, and the barrage,
 * photo-frame and recording controls.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using RenveRel;
using RuntimeGizmos;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace VELDERA.Tests
{
    public class EditorTests : ServerPlayer
    {
        const string Icon = "UI/Arrange/Tenant/ControlPanelBtn/Icon";
        /// <summary>
        /// Prefix for model buttons; the runner tells same-named buttons apart with a "#n" suffix,
        /// as in "ModelButton(Clone)#2".
        /// </summary>
        const string Models = "UI/Arrange/Admin/DropdownArrange/ButtonParent/Panel/";

        static Transform Root { get { return VirtualObjectManger.Instance.Root; } }

        /// <summary>
        /// xUnit builds a new instance of the class for each test, so the singletons are cleared
        /// before every test.
        /// </summary>
        public EditorTests() { FreshSingletons(); }

        /// <summary>The app's plain singletons live as long as the process: each test starts them afresh, as an app start does.</summary>
        internal static void FreshSingletons()
        {
            // Each closed Singleton<T> has its own static _instance, so it has to be cleared type
            // by type; setting it to null makes the next use build a new instance.
            foreach (Type t in new[] { typeof(ResourceManager), typeof(VirtualObjectManger), typeof(CommandManager), typeof(BarragesController) })
            {
                typeof(Singleton<>).MakeGenericType(t).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            }
        }

        void Enter(string user, string password)
        {
            runner.Open("Editor");
            Login(user, password, httpPort);
            Assert.True(WaitShown("UI/SelectInterface"));
            runner.Execute("click Btn_Choreography");
            Assert.True(WaitShown("UI/Arrange"));
        }

        void Tap(string path) { runner.Execute("click " + path); }

        [Fact]
        public void AdministratorAddsDeletesWithUndoAndRedoAndSavesALayoutThatEnteringRestores()
        {
            Enter("admin", "admin123");
            Assert.Equal(new[] { "Hall A", "Hall B" }, Get<Dropdown>("Dropdown_Map").options.Select(o => o.text));
            runner.Execute("native recognize");
            // Root already holds one child before any model is added, so a count of 2 later means
            // that one model was placed.
            Assert.True(runner.WaitUntil(() => Root.childCount == 1 && Find(Models + "ModelButton(Clone)") != null, 10));

            Tap(Models + "ModelButton(Clone)");
            Assert.True(runner.WaitUntil(() => Root.childCount == 2, 10));
            // Undo takes off the model just added; the redo on the next tap puts it back.
            Tap("Btn_Revocation");
            Assert.Equal(1, Root.childCount);
            Tap("Btn_Reform");
            Assert.Equal(2, Root.childCount);

            Tap("Btn_Rotate");
            Assert.Equal(TransformType.Rotate, Get<TransformGizmo>("EditorManager").transformType);
            runner.Execute("drag 540 960 740 960");
            Transform placed = TransformGizmo.hitObj.transform;
            // With no gizmo drag before this one, a 200-pixel drag to the right rotates the model
            // to −100° while it stays at (0, 0, 1).
            Assert.True(placed.position == new Vector3(0, 0, 1) && placed.rotation == Quaternion.Euler(0, -100, 0));
            Tap("Btn_Scale");
            // A 200-pixel drag to the left halves the scale (compare the doubling in the
            // arrangement test).
            runner.Execute("drag 540 960 340 960");
            Tap("Btn_Move");
            runner.Execute("drag 540 960 540 1160");
            // A 200-pixel drag upward moves the model by tan(30°)·200/960 ≈ 0.120 along y at depth
            // 1.
            Vector3 moved = new Vector3(0, Mathf.Tan(30 * Mathf.Deg2Rad) * 200 / 960, 1);
            Assert.True(placed.position == moved && placed.localScale == Vector3.one / 2);
            Tap("Btn_Delete");
            Tap("Btn_DeleteConfirm");
            Assert.Equal(1, Root.childCount);
            Tap("Btn_Revocation");
            // Undoing the delete brings the model back with the position, rotation and scale it
            // had when it was deleted.
            Assert.True(Root.GetChild(1).position == moved && Root.GetChild(1).rotation == Quaternion.Euler(0, -100, 0) && Root.GetChild(1).localScale == Vector3.one / 2);

            Tap("Btn_Save");
            runner.Execute("type Input_SaveName mine");
            Tap("Btn_SaveConfirm");
            Assert.True(runner.WaitUntil(() => Get<Text>("MistakeTip").text == "保存成功", 10));
            Tap("Btn_ChoreographyReturn");
            Tap("Btn_ArrangeReturnConfirm");
            // Leaving the arrangement screen removes every placed object and deactivates Root.
            Assert.True(Root.childCount == 0 && !Root.gameObject.activeSelf);

            Tap("Btn_Choreography");
            runner.Execute("native recognize");
            // After recognition the saved layout puts the model back (two children) at the pose it
            // was saved with.
            Assert.True(runner.WaitUntil(() => Root.childCount == 2 && Find(Models + "ModelButton(Clone)#2") != null, 10));
            Assert.True(Root.GetChild(1).position == moved && Root.GetChild(1).localScale == Vector3.one / 2);
            Tap(Models + "ModelButton(Clone)#2");
            Assert.True(runner.WaitUntil(() => Find("Root/Sphere(Clone)") != null, 10));
        }

        [Fact]
        public void BadPortIsToldUndoOfAnAddAfterARestoredDeleteRemovesThatAddAndTheModelPanelKeepsItsPlace()
        {
            runner.Open("Editor");
            runner.Execute("click Btn_Set");
            runner.Execute("type Input_IP 127.0.0.1");
            // The "x" in front makes the port non-numeric, so the login is refused with a tip
            // before any request is sent.
            runner.Execute("type Input_Port x" + httpPort);
            runner.Execute("click Button_SetConfirm");
            runner.Execute("type Input_UserName admin");
            runner.Execute("type Input_PassWord admin123");
            Tap("Btn_Login");
            Assert.True(Shown("UI/TipInterface") && Get<Text>("Text_Tip").text == "端口号输入有误");
            Tap("Btn_TipClose");
            runner.Execute("click Btn_Set");
            runner.Execute("type Input_Port " + httpPort);
            runner.Execute("click Button_SetConfirm");
            Tap("Btn_Login");
            Assert.True(WaitShown("UI/SelectInterface"));
            // Remember keeps the name, address and port, not the password.
            Assert.True(PlayerPrefs.GetString("name") == "admin" && PlayerPrefs.GetString("point") == httpPort.ToString() && !PlayerPrefs.HasKey("password"));
            Tap("Btn_Choreography");
            runner.Execute("native recognize");
            Assert.True(runner.WaitUntil(() => Root.childCount == 1 && Find(Models + "ModelButton(Clone)#2") != null, 10));
            // The panel's height on the first entry, compared after the screen has been entered
            // again.
            float panelY = Find(Models).transform.position.y;

            // Add A, add B beside it, delete A, undo the delete, undo the add of B: B goes, the restored A stays.
            Tap(Models + "ModelButton(Clone)");
            Assert.True(runner.WaitUntil(() => Root.childCount == 2, 10));
            // The camera is moved away so that the second model is placed away from the first;
            // moving it back lets the centre touch hit the first model.
            runner.Execute("camera at 3 0 0");
            Tap(Models + "ModelButton(Clone)#2");
            Assert.True(runner.WaitUntil(() => Find("Root/Sphere(Clone)") != null, 10));
            runner.Execute("camera at 0 0 0");
            runner.Execute("touch 540 960");
            Tap("Btn_Delete");
            Tap("Btn_DeleteConfirm");
            Tap("Btn_Revocation");
            // Undoing the delete brings back the first model, giving Root three children again.
            Assert.True(runner.WaitUntil(() => Root.childCount == 3, 10));
            Tap("Btn_Revocation");
            // This undo belongs to the add of the second model, so the sphere goes while the
            // restored cube stays.
            Assert.True(runner.WaitUntil(() => Root.childCount == 2, 10));
            Assert.Null(Find("Root/Sphere(Clone)"));
            Assert.True(Root.GetChild(1).name == "Cube(Clone)" && Root.GetChild(1).position == new Vector3(0, 0, 1));
            // The undo of the add of A then removes the restored A.
            Tap("Btn_Revocation");
            Assert.True(runner.WaitUntil(() => Root.childCount == 1, 10));

            // Entering again sets the model panel where the first entry did.
            GameObject first = Find(Models + "ModelButton(Clone)");
            Tap("Btn_ChoreographyReturn");
            Tap("Btn_ArrangeReturnConfirm");
            Tap("Btn_Choreography");
            // The old button was destroyed (first is null) and a new set of buttons was created.
            Assert.True(runner.WaitUntil(() => first == null && Find(Models + "ModelButton(Clone)#8") != null, 10));
            Assert.Equal(panelY, Find(Models).transform.position.y);
        }

        [Fact]
        public void AServerThatRefusesThePublicKeyGivesAFailedLogin()
        {
            int port = FreePort();
            // A throwaway listener on a free port answers one request with a failed code and a
            // null payload.
            using (System.Net.HttpListener refusing = new System.Net.HttpListener())
            {
                refusing.Prefixes.Add("http://127.0.0.1:" + port + "/");
                refusing.Start();
                System.Threading.Tasks.Task.Run(() =>
                {
                    // GetContext blocks until the client's first request, so Task.Run keeps it off
                    // the test's thread.
                    System.Net.HttpListenerContext call = refusing.GetContext();
                    byte[] reply = System.Text.Encoding.UTF8.GetBytes("{\"code\":\"500\",\"message\":\"no key\",\"data\":null}");
                    call.Response.OutputStream.Write(reply, 0, reply.Length);
                    call.Response.Close();
                });
                runner.Open("Editor");
                Login("admin", "admin123", port);
                Assert.True(runner.WaitUntil(() => Shown("UI/TipInterface") && Get<Text>("Text_Tip").text == "登录失败", 10));
                // A failed login leaves the login screen shown behind the tip.
                Assert.True(Shown("UI/Login"));
            }
        }

        [Fact]
        public void AModelThatFailedToLoadIsFetchedAgainOnTheNextTap()
        {
            Server.ServerState state = Server.Program.StateOf(server);
            string late = Path.Combine(state.StoreDir, "late");
            Directory.CreateDirectory(late);
            // Adds a bundle model (type 2, id ending in 2) and an archive model (type 1, id ending
            // in 1) whose files are not in the store yet.
            foreach (int type in new[] { 2, 1 })
            {
                string url = "{base}/files/uploads/late/late" + (type == 2 ? ".bundle" : ".zip");
                // An empty startFileRelativeUrl is used on purpose; the last step needs the model
                // to load even when no start path is given.
                state.Data.models.Add(new Server.ModelData { modelId = "2021362000049" + type, modelTitle = "Late", modelType = type, modelUrl = url, androidUrl = url, iosUrl = url, pcUrl = url, updateTime = "2021-06-01 10:00:00", startFileRelativeUrl = "" });
            }
            List<string> log = new List<string>();
            // Logged messages are collected because the load failures are visible only in the log.
            Application.LogCallback keep = (text, stack, type) => log.Add(text);
            Application.logMessageReceived += keep;
            try
            {
                Enter("admin", "admin123");
                runner.Execute("native recognize");
                Assert.True(runner.WaitUntil(() => Find(Models + "ModelButton(Clone)#10") != null, 10));

                // A bundle that is not there yet, then is.
                Tap(Models + "ModelButton(Clone)#9");
                Assert.True(runner.WaitUntil(() => log.Contains("AddModel DownLoad Fail Check Ab"), 20));
                // Copies an existing sphere bundle from the test server into place, so the retried
                // tap now finds a loadable file.
                File.WriteAllBytes(Path.Combine(late, "late.bundle"), new System.Net.Http.HttpClient().GetByteArrayAsync("http://127.0.0.1:" + httpPort + "/files/models/20213620000402.bundle").Result);
                Tap(Models + "ModelButton(Clone)#9");
                Assert.True(runner.WaitUntil(() => Find("Root/Sphere(Clone)") != null, 10));

                // An OBJ archive that is not there, then holds no model, then holds one under a start path left empty.
                Tap(Models + "ModelButton(Clone)#10");
                // A missing archive gets to the unzip step, which logs its own failure.
                Assert.True(runner.WaitUntil(() => log.Any(l => l.StartsWith("[ZipUtility.UnzipFile]")), 10));
                runner.Execute("frames 2");
                ZipOf(Path.Combine(late, "late.zip"), "readme.txt");
                Tap(Models + "ModelButton(Clone)#10");
                Assert.True(runner.WaitUntil(() => log.Any(l => l.StartsWith("Model file not found")), 10));
                runner.Execute("frames 2");
                // The archive now holds a valid OBJ file, which loads as an object named "late".
                ZipOf(Path.Combine(late, "late.zip"), "late.obj");
                Tap(Models + "ModelButton(Clone)#10");
                Assert.True(runner.WaitUntil(() => Find("Root/late(Clone)") != null, 10));
            }
            finally
            {
                // The handler is removed even when an assert fails, so later tests don't keep
                // filling this log.
                Application.logMessageReceived -= keep;
            }
        }

        static void ZipOf(string path, string entry)
        {
            // Deleting first is required because ZipArchiveMode.Create can't open an existing
            // file; File.Delete does nothing when the file is missing.
            File.Delete(path);
            using (System.IO.Compression.ZipArchive zip = System.IO.Compression.ZipFile.Open(path, System.IO.Compression.ZipArchiveMode.Create))
            using (StreamWriter w = new StreamWriter(zip.CreateEntry(entry).Open()))
            {
                // The smallest OBJ text: an object named "late" with one vertex.
                w.Write("o late\nv 0 0 0\n");
            }
        }

        [Fact]
        public void UserSwipesTheBarragePanelsAndSharesAFramedPhotoByQrCode()
        {
            Enter("user", "user123");
            // A horizontal swipe to the left opens the barrage settings and the opposite swipe
            // closes them; vertical swipes open and close the barrage panel.
            runner.Execute("drag 800 1000 300 1000");
            Assert.True(Shown("BarrageSettingPanel"));
            runner.Execute("drag 300 1000 800 1000");
            Assert.False(Shown("BarrageSettingPanel"));
            runner.Execute("drag 540 900 560 1300");
            Assert.True(Shown("BarragePanel"));
            Assert.Equal("icon_弹幕框_开启", Get<Image>(Icon).sprite.name);
            runner.Execute("drag 540 1300 560 900");
            Assert.False(Shown("BarragePanel"));
            Assert.Equal("icon_弹幕框_关闭", Get<Image>(Icon).sprite.name);

            runner.Execute("toggle Frame2 on");
            runner.Execute("toggle Frame1 on");
            // The frame toggles are exclusive, so turning on Frame1 turns off Frame2.
            Assert.False(Get<Toggle>("Frame2").isOn);
            Tap("Btn_FrameSubmit");
            Assert.Equal("img_poster_model_sel", Find("PhotoFrameGO").GetComponent<MeshRenderer>().material.mainTexture.name);
            Tap("Btn_Photograph");
            Assert.True(WaitShown("SharePanel"));
            Assert.NotNull(Get<RawImage>("SharePreview").texture);
            Tap("Btn_Share");
            Assert.True(WaitShown("QRCodePanel"));
            Assert.NotNull(Get<RawImage>("QRCode").texture);
            Tap("Btn_QRCancel");
            Tap("Btn_ShareCancel");
            Tap("Btn_PhotoFrame");
            runner.Execute("toggle Frame0 on");
            Tap("Btn_FrameSubmit");
            // Frame0 means no frame, so the frame object is hidden.
            Assert.False(Find("PhotoFrameGO").activeSelf);

            Tap("Option_Record");
            runner.Execute("toggle RecordToggle on");
            Assert.True(NativeDevice.Recording);
            runner.Execute("toggle RecordToggle off");
            Assert.False(NativeDevice.Recording);
            Tap("BackBtn");
            Tap("Btn_BackSubmit");
            // Going back to the select screen also stops recognition.
            Assert.True(Shown("UI/SelectInterface") && !NativeDevice.Recognising);
        }

        [Fact]
        public void PhoneUploadRefusesABadNumberAndStoresAGoodOneVersionComesFromTheServerAndExitLogsOut()
        {
            List<string> log = new List<string>();
            Application.LogCallback keep = (text, stack, type) => log.Add(text);
            Application.logMessageReceived += keep;
            try
            {
                Enter("admin", "admin123");
                Tap("Btn_ScreenCapture");
                runner.Execute("type Input_Phone 12345");
                Tap("Btn_Uploading");
                // A five-digit number fails the phone check, so nothing is uploaded.
                Assert.Equal("手机号输入有误", Get<Text>("Text_Tip").text);
                runner.Execute("type Input_Phone 13912345678");
                Tap("Btn_Uploading");
                Assert.True(runner.WaitUntil(() => Find("Tip_Text_Auto1")?.GetComponentInChildren<Text>().text == "上传成功", 10));
                // The server stores one file for the accepted upload, under a folder named after
                // the phone number.
                Assert.Single(Directory.GetFiles(Path.Combine(Server.Program.StateOf(server).StoreDir, "phones", "13912345678")));

                UIInput.Instance.Versuon("127.0.0.1", httpPort);
                // The version comes from the server and is written to the log with the prefix
                // "uiinput:".
                Assert.True(runner.WaitUntil(() => log.Contains("uiinput:V4.00.02P1"), 10));

                Tap("Btn_ArrangeAbout");
                Tap("Exit");
                Tap("Btn_ExitConfirm");
                Assert.True(WaitShown("UI/Login"));
                // Logging out also clears every placed model.
                Assert.Equal(0, Root.childCount);
            }
            finally
            {
                Application.logMessageReceived -= keep;
            }
        }
    }
}
