/*
 * Drives the PcEditor scene against the test server that ServerPlayer starts: logging in, picking
 * a map from the market and activity tree, loading its point cloud and model layout, editing that
 * layout and saving it. Cloud sizes are compared with the vertex counts of the PLY files the
 * server serves, read through ServedVertices. The cacheMapsPath.json file links each map zip to
 * the local PLY path that the editor reads on a later choice. The constructor calls
 * EditorTests.FreshSingletons, so each test starts with fresh singleton state. The last test
 * writes a binary PLY file and loads it straight into PointCloudToMesh without opening the scene.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using RuntimeGizmos;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace VELDERA.Tests
{
    public class PcEditorTests : ServerPlayer
    {
        /// <summary>
        /// Path prefix of the tree that lists markets, activities and maps after login.
        /// </summary>
        const string Tree = "PcUI/Arrange/BG/";

        /// <summary>
        /// Root's child count is the number of models placed in the open layout.
        /// </summary>
        static Transform Root { get { return VirtualObjectManger.Instance.Root; } }

        public PcEditorTests() { EditorTests.FreshSingletons(); }

        /// <summary>
        /// The first MeshFilter below the object holds the cloud; sharedMesh is read so that Unity
        /// makes no copy of the mesh.
        /// </summary>
        static Mesh Cloud(GameObject root) { return root.GetComponentInChildren<MeshFilter>().sharedMesh; }

        /// <summary>The vertex count in the PLY file that the server serves in a map's zip.</summary>
        int ServedVertices(string zip)
        {
            // The zip is fetched from the server's pointclouds path and read synchronously through
            // Result; only the first entry is opened, taken to be the PLY file.
            byte[] bytes = new System.Net.Http.HttpClient().GetByteArrayAsync("http://127.0.0.1:" + httpPort + "/files/pointclouds/" + zip).Result;
            using (System.IO.Compression.ZipArchive archive = new System.IO.Compression.ZipArchive(new MemoryStream(bytes)))
            using (StreamReader reader = new StreamReader(archive.Entries[0].Open()))
            {
                string line;
                // Header lines are skipped until the vertex count line; with no such line,
                // ReadLine returns null at the end and StartsWith throws, failing the test. For
                // "element vertex 1234" the remainder " 1234" parses to 1234, since int.Parse
                // accepts the leading space.
                while (!(line = reader.ReadLine()).StartsWith("element vertex")) { }
                return int.Parse(line.Substring("element vertex".Length));
            }
        }

        [Fact]
        public void WrongPasswordKeepsTheLoginScreenWithItsTipAndTipsShowInTheOpenedPanel()
        {
            runner.Open("PcEditor");
            Login("admin", "wrong", httpPort);
            // WaitUntil gives false if the condition has not held within the limit of 10, so every
            // wait is wrapped in Assert.True.
            Assert.True(runner.WaitUntil(() => Shown("PcUI/Tip1") && Get<Text>("PcUI/Tip1/Text").text == "登录失败", 10));
            // The tree request that follows is refused without a session.
            Assert.True(runner.WaitUntil(() => Get<Text>("PcUI/Tip1/Text").text == "无法获取商户、活动、地图信息", 10));
            Assert.True(Shown("PcUI/Login") && !Shown("PcUI/Arrange"));
            // Once the tip is closed, emptying the IP in the settings panel and confirming raises
            // the IP-missing tip in the same Tip1 object.
            runner.Execute("click Btn_TipClose");
            runner.Execute("click Btn_Set");
            runner.Execute("type Input_IP \"\"");
            runner.Execute("click Button_SetConfirm");
            Assert.True(Shown("PcUI/Tip1"));
            Assert.Equal("IP地址未输入", Get<Text>("PcUI/Tip1/Text").text);
        }

        [Fact]
        public void ChosenMapLoadsItsPointCloudAndLayoutForEditingAndTheNextChoiceReadsTheCache()
        {
            runner.Open("PcEditor");
            Login("admin", "admin123", httpPort);
            // The market node only appears once the tree has been built from the server's reply
            // after a successful login.
            Assert.True(runner.WaitUntil(() => Find("market(Clone)") != null, 10));
            Assert.Equal("Plain Mall", Get<Text>(Tree + "market(Clone)/Label").text);
            runner.Execute("toggle market(Clone) off");
            runner.Execute("toggle activity(Clone) off");
            // A "#2" suffix picks the second object of that name, as the eight model buttons later
            // show.
            Assert.Equal("Hall B", Find(Tree + "activityParent(Clone)/activityParent(Clone)/activityButton(Clone)#2").GetComponentInChildren<Text>().text);
            runner.Execute("click activityButton(Clone)#2");
            // The loaded mesh must have as many vertices as the served hall-b PLY declares.
            Assert.True(runner.WaitUntil(() => Find("PointClouds") != null && Cloud(Find("PointClouds")).vertexCount == ServedVertices("hall-b.zip"), 10));
            runner.Execute("click activityButton(Clone)");
            // Choosing the first activity replaces the cloud and the layout: Root holds one model
            // and a second model button exists.
            Assert.True(runner.WaitUntil(() => Find("PointClouds") != null && Root.childCount == 1 && Find("ModelButton(Clone)(Clone)#2") != null, 10));
            Assert.Equal(ServedVertices("hall-a.zip"), Cloud(Find("PointClouds")).vertexCount);
            // The two served files differ in size, so matching hall-a proves that the cloud was
            // replaced rather than left over from hall-b.
            Assert.NotEqual(ServedVertices("hall-a.zip"), ServedVertices("hall-b.zip"));
            Assert.True(Find("PointClouds").transform.localScale == Vector3.one * 2);
            string cache = File.ReadAllText(Path.Combine(Application.persistentDataPath, "cacheMapsPath.json"));
            // Single picks the one cached entry whose zip key ends with hall-a.zip and throws if
            // there is none or more than one.
            string ply = JsonConvert.DeserializeObject<Dictionary<string, string>>(cache).Single(kv => kv.Key.EndsWith("hall-a.zip")).Value;

            // The free camera: a key moves it forward, a right drag orbits the point 2 in front of it, the wheel dollies it.
            Transform cam = Camera.main.transform;
            runner.Execute("key W");
            Assert.True(cam.position.z > 0 && cam.position.x == 0);
            // The pivot is fixed before the right drag; afterwards the camera has turned, stays 2
            // from the pivot to three decimals and still looks straight at it.
            Vector3 pivot = cam.position + cam.forward * 2;
            runner.Execute("drag 540 960 640 960 10 right");
            Assert.True(cam.rotation != Quaternion.identity);
            Assert.Equal(2f, Vector3.Distance(cam.position, pivot), 3);
            Assert.True(cam.position + cam.forward * 2 == pivot);
            Vector3 before = cam.position;
            runner.Execute("scroll 1");
            Assert.True((cam.position - before).normalized == cam.forward);

            // Clicking the second model button places a sphere under Root one unit in front of the
            // camera.
            runner.Execute("click PcUI/Arrange/DropdownArrange/Panel/ModelButton(Clone)(Clone)#2");
            Assert.True(runner.WaitUntil(() => Find("Root/Sphere(Clone)") != null, 10));
            Assert.True(Find("Root/Sphere(Clone)").transform.position == cam.position + cam.forward);
            // With nothing selected, delete raises the empty-object tip and removes nothing.
            runner.Execute("click Btn_Delete");
            runner.Execute("click Btn_DeleteConfirm");
            Assert.Equal("删除物体信息为空", Get<Text>("PcUI/Tip1/Text").text);
            runner.Execute("click Btn_TipClose");
            runner.Execute("click Btn_Rotate");
            Assert.Equal(TransformType.Rotate, Get<TransformGizmo>("PcEditorManager").transformType);
            // A touch at (540, 960) selects the sphere ahead of the camera, so this delete removes
            // it and Root is back to one child.
            runner.Execute("touch 540 960");
            runner.Execute("click Btn_Delete");
            runner.Execute("click Btn_DeleteConfirm");
            Assert.Equal(1, Root.childCount);
            // Undo puts the sphere back as Root's second child, at its old place.
            runner.Execute("click Btn_Revocation");
            Assert.True(Root.GetChild(1).position == cam.position + cam.forward);
            runner.Execute("click Btn_Save");
            runner.Execute("click Btn_SaveConfirm");
            Assert.True(runner.WaitUntil(() => Get<Text>("PcUI/Tip1/Text").text == "保存成功", 10));

            // A one-point file in the cached place: the next choice shows it, so nothing was downloaded.
            File.WriteAllText(ply, "ply\nformat ascii 1.0\nelement vertex 1\nproperty float x\nproperty float y\nproperty float z\nend_header\n0 0 0\n");
            runner.Execute("click activityButton(Clone)");
            // Two children under Root show that the reloaded layout includes the saved sphere.
            Assert.True(runner.WaitUntil(() => Find("PointClouds") != null && Cloud(Find("PointClouds")).vertexCount == 1 && Root.childCount == 2, 10));

            // Returning goes back to login and removes the point cloud from the scene.
            runner.Execute("click Btn_ChoreographyReturn");
            Assert.True(runner.WaitUntil(() => Shown("PcUI/Login") && Find("PointClouds") == null, 10));
        }

        [Fact]
        public void LoginRemembersTheAddressButNotThePasswordAndTheModelPanelKeepsItsPlace()
        {
            runner.Open("PcEditor");
            Login("admin", "admin123", httpPort);
            Assert.True(runner.WaitUntil(() => Find("market(Clone)") != null, 10));
            // Name and address are written to PlayerPrefs, while no password key is written.
            Assert.True(PlayerPrefs.GetString("name") == "admin" && !PlayerPrefs.HasKey("password"));
            // The port is stored under the key "point".
            Assert.True(PlayerPrefs.GetString("ip") == "127.0.0.1" && PlayerPrefs.GetString("point") == httpPort.ToString());

            // The same map chosen twice: its eight model buttons sit where they did the first time.
            const string Panel = "PcUI/Arrange/DropdownArrange/Panel";
            runner.Execute("toggle market(Clone) off");
            runner.Execute("toggle activity(Clone) off");
            runner.Execute("click activityButton(Clone)");
            Assert.True(runner.WaitUntil(() => Find(Panel + "/ModelButton(Clone)(Clone)#8") != null, 10));
            float panelY = Find(Panel).transform.position.y;
            // The first button is kept so the wait below can tell when the old buttons have been
            // destroyed.
            GameObject first = Find(Panel + "/ModelButton(Clone)(Clone)");
            runner.Execute("click activityButton(Clone)");
            // A destroyed Unity object compares equal to null, so this wait ends only once the
            // buttons have been rebuilt for the second choice.
            Assert.True(runner.WaitUntil(() => first == null && Find(Panel + "/ModelButton(Clone)(Clone)#8") != null, 10));
            Assert.Equal(panelY, Find(Panel).transform.position.y);
        }

        [Fact]
        public void BinaryPlyGivesItsPointsAndColoursUnderAScaledRoot()
        {
            string path = Path.Combine(dataDir, "three.ply");
            Directory.CreateDirectory(dataDir);
            using (BinaryWriter w = new BinaryWriter(File.Create(path)))
            {
                // The header declares three vertices with float x, y, z and byte colours, plus an
                // empty face element.
                w.Write(System.Text.Encoding.ASCII.GetBytes("ply\nformat binary_little_endian 1.0\nelement vertex 3\nproperty float x\nproperty float y\nproperty float z\n"
                    + "property uchar red\nproperty uchar green\nproperty uchar blue\nelement face 0\nproperty list uchar int vertex_indices\nend_header\n"));
                for (int i = 0; i < 3; i++)
                {
                    // BinaryWriter writes little-endian floats, matching the header; vertex 2 is
                    // (2, 4, 6) with colour bytes 255, 0 and 102.
                    w.Write(i * 1f); w.Write(i * 2f); w.Write(i * 3f);
                    w.Write((byte)255); w.Write((byte)0); w.Write((byte)(i * 51));
                }
            }
            // LoadMap is given a scale of 0.5 for the PointClouds object.
            new GameObject("Map").AddComponent<PointCloudToMesh>().LoadMap(path, 0.5f);
            Mesh mesh = Cloud(GameObject.Find("PointClouds"));
            Assert.Equal(3, mesh.vertexCount);
            Assert.True(mesh.vertices[2] == new Vector3(2, 4, 6));
            // Blue byte 102 divided by 255 is 0.4, giving the colour (1, 0, 0.4, 1).
            Assert.True(mesh.colors[2] == new Color(1, 0, 0.4f, 1));
            // The vertex stays (2, 4, 6) in mesh space, while the 0.5 scale puts it at (1, 2, 3)
            // in world space.
            Assert.True(GameObject.Find("PointClouds").transform.TransformPoint(mesh.vertices[2]) == new Vector3(1, 2, 3));
        }
    }
}
