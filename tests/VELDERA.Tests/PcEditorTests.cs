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
        const string Tree = "PcUI/Arrange/BG/";

        static Transform Root { get { return VirtualObjectManger.Instance.Root; } }

        public PcEditorTests() { EditorTests.FreshSingletons(); }

        static Mesh Cloud(GameObject root) { return root.GetComponentInChildren<MeshFilter>().sharedMesh; }

        [Fact]
        public void ChosenMapLoadsItsPointCloudAndLayoutForEditingAndTheNextChoiceReadsTheCache()
        {
            runner.Open("PcEditor");
            Login("admin", "admin123", httpPort);
            Assert.True(runner.WaitUntil(() => Find("market(Clone)") != null, 10));
            Assert.Equal("Plain Mall", Get<Text>(Tree + "market(Clone)/Label").text);
            runner.Execute("toggle market(Clone) off");
            runner.Execute("toggle activity(Clone) off");
            Assert.Equal("Hall A", Get<Text>(Tree + "activityParent(Clone)/activityParent(Clone)/activityButton(Clone)/Text").text);
            runner.Execute("click activityButton(Clone)");
            Assert.True(runner.WaitUntil(() => Find("PointClouds") != null && Root.childCount == 1, 10));
            Assert.Equal(27, Cloud(Find("PointClouds")).vertexCount);
            Assert.True(Find("PointClouds").transform.localScale == Vector3.one * 2);
            string cache = File.ReadAllText(Path.Combine(Application.persistentDataPath, "cacheMapsPath.json"));
            string ply = JsonConvert.DeserializeObject<Dictionary<string, string>>(cache).Values.Single();

            runner.Execute("click PcUI/Arrange/DropdownArrange/Panel/ModelButton(Clone)(Clone)");
            Assert.Equal(2, Root.childCount);
            runner.Execute("click Btn_Rotate");
            Assert.Equal(TransformType.Rotate, Get<TransformGizmo>("PcEditorManager").transformType);
            runner.Execute("touch 540 960");
            runner.Execute("click Btn_Delete");
            runner.Execute("click Btn_DeleteConfirm");
            Assert.Equal(1, Root.childCount);
            runner.Execute("click Btn_Revocation");
            Assert.True(Root.GetChild(1).position == new Vector3(0, 0, 1));
            runner.Execute("click Btn_Save");
            runner.Execute("click Btn_SaveConfirm");
            Assert.True(runner.WaitUntil(() => Get<Text>("PcUI/Tip1/Text").text == "保存成功", 10));

            // A one-point file in the cached place: the next choice shows it, so nothing was downloaded.
            File.WriteAllText(ply, "ply\nformat ascii 1.0\nelement vertex 1\nproperty float x\nproperty float y\nproperty float z\nend_header\n0 0 0\n");
            runner.Execute("click activityButton(Clone)");
            Assert.True(runner.WaitUntil(() => Find("PointClouds") != null && Cloud(Find("PointClouds")).vertexCount == 1 && Root.childCount == 2, 10));

            runner.Execute("click Btn_ChoreographyReturn");
            Assert.True(runner.WaitUntil(() => Shown("PcUI/Login") && Find("PointClouds") == null, 10));
        }

        [Fact]
        public void BinaryPlyGivesItsPointsAndColoursUnderAScaledRoot()
        {
            string path = Path.Combine(dataDir, "three.ply");
            Directory.CreateDirectory(dataDir);
            using (BinaryWriter w = new BinaryWriter(File.Create(path)))
            {
                w.Write(System.Text.Encoding.ASCII.GetBytes("ply\nformat binary_little_endian 1.0\nelement vertex 3\nproperty float x\nproperty float y\nproperty float z\n"
                    + "property uchar red\nproperty uchar green\nproperty uchar blue\nelement face 0\nproperty list uchar int vertex_indices\nend_header\n"));
                for (int i = 0; i < 3; i++)
                {
                    w.Write(i * 1f); w.Write(i * 2f); w.Write(i * 3f);
                    w.Write((byte)255); w.Write((byte)0); w.Write((byte)(i * 51));
                }
            }
            new GameObject("Map").AddComponent<PointCloudToMesh>().LoadMap(path, 0.5f);
            Mesh mesh = Cloud(GameObject.Find("PointClouds"));
            Assert.Equal(3, mesh.vertexCount);
            Assert.True(mesh.vertices[2] == new Vector3(2, 4, 6));
            Assert.True(mesh.colors[2] == new Color(1, 0, 0.4f, 1));
            Assert.True(GameObject.Find("PointClouds").transform.TransformPoint(mesh.vertices[2]) == new Vector3(1, 2, 3));
        }
    }
}
