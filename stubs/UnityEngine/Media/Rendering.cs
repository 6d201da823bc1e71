// Stand-in for Unity's renderers, meshes, materials and shaders: components and assets that keep what the scripts set.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Renderers, meshes and materials here only keep what scripts assign: nothing is drawn,
    /// Renderer.material copies the shared materials on first read, and Mesh adds submesh lists on
    /// demand.
    /// </summary>
    public enum LineAlignment { View = 0, TransformZ = 1, Local = 1 }
    public enum MeshTopology { Triangles = 0, Quads = 2, Lines = 3, LineStrip = 4, Points = 5 }

    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> known = new Dictionary<string, Shader>();

        /// <summary>Every shader exists: the one of that name.</summary>
        public static Shader Find(string name)
        {
            // Unknown names get a new shader here, unlike Unity's Shader.Find, which returns null
            // when no shader of that name is found.
            if (!known.TryGetValue(name, out Shader s) || s == null) known[name] = s = new Shader { name = name };
            return s;
        }
    }

    /// <summary>A material: its shader and its named properties.</summary>
    public class Material : Object
    {
        readonly Dictionary<string, object> properties = new Dictionary<string, object>();

        Material() : this(Shader.Find("Standard")) { }
        public Material(Shader shader)
        {
            this.shader = shader;
            name = shader == null ? "" : shader.name;
        }
        public Material(Material source)
        {
            shader = source.shader;
            renderQueue = source.renderQueue;
            name = source.name;
            foreach (KeyValuePair<string, object> p in source.properties) properties[p.Key] = p.Value;
        }

        public Shader shader { get; set; }
        public int renderQueue { get; set; } = 2000;
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

        T Get<T>(string property, T fallback) { return properties.TryGetValue(property, out object v) && v is T t ? t : fallback; }
        public void SetTexture(string property, Texture value) { properties[property] = value; }
        public Texture GetTexture(string property) { return Get<Texture>(property, null); }
        public void SetFloat(string property, float value) { properties[property] = value; }
        public float GetFloat(string property) { return Get(property, 0f); }
    }

    public class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] Material[] m_Materials = new Material[0];
        bool instanced;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

        public Material sharedMaterial
        {
            get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
            set { if (m_Materials.Length == 0) m_Materials = new Material[1]; m_Materials[0] = value; instanced = false; }
        }

        /// <summary>The renderer's own copies of its materials, made on first use, as in Unity.</summary>
        public Material material
        {
            get
            {
                if (m_Materials.Length == 0) m_Materials = new[] { new Material(Shader.Find("Standard")) };
                MakeInstances();
                return m_Materials[0];
            }
            set { sharedMaterial = value; instanced = true; }
        }
        void MakeInstances()
        {
            if (instanced) return;
            m_Materials = m_Materials.Select(m => m == null ? null : new Material(m) { name = m.name + " (Instance)" }).ToArray();
            instanced = true;
        }

        /// <summary>The world box of the object's mesh; without one, a unit cube at the object's position scaled by its lossy scale.</summary>
        public Bounds bounds
        {
            get
            {
                MeshFilter f = GetComponent<MeshFilter>();
                Mesh mesh = f == null ? null : f.sharedMesh;
                if (mesh != null && mesh.vertexCount > 0)
                {
                    Matrix4x4 m = transform.localToWorldMatrix;
                    Bounds b = new Bounds(m.MultiplyPoint3x4(mesh.vertices[0]), Vector3.zero);
                    foreach (Vector3 v in mesh.vertices) b.Encapsulate(m.MultiplyPoint3x4(v));
                    return b;
                }
                Vector3 s = transform.lossyScale;
                return new Bounds(transform.position, new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)));
            }
        }
    }

    public class MeshRenderer : Renderer { }

    public class MeshFilter : Component
    {
        [SerializeField] Mesh m_Mesh;

        public Mesh sharedMesh { get { return m_Mesh; } set { m_Mesh = value; } }
    }

    /// <summary>A mesh's vertex data, its index lists (one per submesh, each with its topology), and its box.</summary>
    public sealed class Mesh : Object
    {
        Vector3[] m_Vertices = new Vector3[0];
        Color[] m_Colors = new Color[0];
        List<int[]> m_Indices = new List<int[]> { new int[0] };
        List<MeshTopology> m_Topologies = new List<MeshTopology> { MeshTopology.Triangles };
        Bounds m_Bounds;

        public Mesh() { name = ""; }

        public int vertexCount { get { return m_Vertices.Length; } }
        /// <summary>Setting the vertices recomputes the box, as in Unity.</summary>
        public Vector3[] vertices { get { return (Vector3[])m_Vertices.Clone(); } set { m_Vertices = (Vector3[])value.Clone(); RecalculateBounds(); } }
        /// <summary>
        /// Any length is accepted here; Unity reports an error when the colours do not match the
        /// vertex count.
        /// </summary>
        public Color[] colors { get { return (Color[])m_Colors.Clone(); } set { m_Colors = (Color[])value.Clone(); } }
        public Bounds bounds { get { return m_Bounds; } set { m_Bounds = value; } }

        public void SetIndices(int[] indices, MeshTopology topology, int submesh) { SetIndices(indices, topology, submesh, true); }
        public void SetIndices(int[] indices, MeshTopology topology, int submesh, bool calculateBounds)
        {
            // Missing submeshes are added here, and indices are not checked against the vertices,
            // while Unity rejects a submesh index beyond subMeshCount and indices out of vertex
            // range.
            while (m_Indices.Count <= submesh) { m_Indices.Add(new int[0]); m_Topologies.Add(MeshTopology.Triangles); }
            m_Indices[submesh] = (int[])indices.Clone();
            m_Topologies[submesh] = topology;
            if (calculateBounds) RecalculateBounds();
        }

        public void RecalculateBounds()
        {
            if (m_Vertices.Length == 0) { m_Bounds = new Bounds(); return; }
            Bounds b = new Bounds(m_Vertices[0], Vector3.zero);
            foreach (Vector3 v in m_Vertices) b.Encapsulate(v);
            m_Bounds = b;
        }
    }

    /// <summary>A line through points, that keeps its points, widths and colours.</summary>
    public class LineRenderer : Renderer
    {
        [SerializeField] Vector3[] m_Positions = new Vector3[0];
        [SerializeField] float m_StartWidth = 1f;
        [SerializeField] float m_EndWidth = 1f;
        [SerializeField] Color m_StartColor = Color.white;
        [SerializeField] bool m_UseWorldSpace = true;
        [SerializeField] LineAlignment m_Alignment = LineAlignment.View;

        public int positionCount
        {
            get { return m_Positions.Length; }
            set { Array.Resize(ref m_Positions, Math.Max(0, value)); }
        }
        public Vector3 GetPosition(int index) { return m_Positions[index]; }
        /// <summary>Sets the first positionCount points from the array.</summary>
        public void SetPositions(Vector3[] positions)
        {
            Array.Copy(positions, m_Positions, Math.Min(positions.Length, m_Positions.Length));
        }
        public int GetPositions(Vector3[] positions)
        {
            int n = Math.Min(positions.Length, m_Positions.Length);
            Array.Copy(m_Positions, positions, n);
            return n;
        }

        public float startWidth { get { return m_StartWidth; } set { m_StartWidth = value; } }
        public float endWidth { get { return m_EndWidth; } set { m_EndWidth = value; } }
        public Color startColor { get { return m_StartColor; } set { m_StartColor = value; } }
        public bool useWorldSpace { get { return m_UseWorldSpace; } set { m_UseWorldSpace = value; } }
        public LineAlignment alignment { get { return m_Alignment; } set { m_Alignment = value; } }

        /// <summary>
        /// The end colour is dropped here; Unity's SetColors sets both the start and the end
        /// colour.
        /// </summary>
        public void SetColors(Color start, Color end) { m_StartColor = start; }
        public void SetWidth(float start, float end) { m_StartWidth = start; m_EndWidth = end; }
    }
}
