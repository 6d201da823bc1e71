using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;

/// <summary>
/// 点云地图加载:读取.ply点云文件,生成点网格挂在名为"PointClouds"的根物体下
/// </summary>
public class PointCloudToMesh : MonoBehaviour
{
    /// <summary>
    /// 点云根物体的名称,pcUIInput按此名称查找并销毁
    /// </summary>
    private const string RootName = "PointClouds";

    /// <summary>
    /// 每个网格最多的点数(16位索引的上限以内)
    /// </summary>
    private const int MaxPointsPerMesh = 65000;

    /// <summary>
    /// ply文件中的一个属性
    /// </summary>
    private class PlyProperty
    {
        public string name;
        public string type;
        public bool isList;
        public string countType;
    }

    /// <summary>
    /// ply文件中的一个元素(如vertex、face)
    /// </summary>
    private class PlyElement
    {
        public string name;
        public int count;
        public List<PlyProperty> properties = new List<PlyProperty>();
    }

    /// <summary>
    /// 加载点云地图
    /// </summary>
    /// <param name="plyPath">ply文件路径</param>
    /// <param name="scale">点云缩放大小</param>
    public void LoadMap(string plyPath, float scale)
    {
        try
        {
            List<Vector3> points = new List<Vector3>();
            List<Color> colors = new List<Color>();
            ReadPly(plyPath, points, colors);
            BuildMeshes(points, colors, scale);
            Debug.Log("点云加载完成: " + plyPath + " 点数: " + points.Count);
        }
        catch (Exception e)
        {
            Debug.LogError("点云加载失败: " + plyPath + " " + e.Message);
        }

        //通知界面隐藏加载提示
        pcUIInput ui = GetComponent<pcUIInput>();
        if (ui != null)
        {
            ui.SetValues(true);
        }
    }

    /// <summary>
    /// 生成点网格,已有的点云根物体会被替换
    /// </summary>
    private void BuildMeshes(List<Vector3> points, List<Color> colors, float scale)
    {
        GameObject old = GameObject.Find(RootName);
        if (old != null)
        {
            foreach (MeshFilter filter in old.GetComponentsInChildren<MeshFilter>(true))
            {
                if (filter.sharedMesh != null)
                {
                    Destroy(filter.sharedMesh);
                }
            }
            DestroyImmediate(old);
        }

        GameObject root = new GameObject(RootName);
        Material material = new Material(Shader.Find("Sprites/Default"));

        for (int start = 0, part = 0; start < points.Count; start += MaxPointsPerMesh, part++)
        {
            int count = Math.Min(MaxPointsPerMesh, points.Count - start);
            int[] indices = new int[count];
            for (int i = 0; i < count; i++)
            {
                indices[i] = i;
            }

            Mesh mesh = new Mesh();
            mesh.name = RootName + "_" + part;
            mesh.vertices = points.GetRange(start, count).ToArray();
            mesh.colors = colors.GetRange(start, count).ToArray();
            mesh.SetIndices(indices, MeshTopology.Points, 0);

            GameObject child = new GameObject(mesh.name);
            child.transform.SetParent(root.transform, false);
            child.AddComponent<MeshFilter>().sharedMesh = mesh;
            child.AddComponent<MeshRenderer>().sharedMaterial = material;
        }

        root.transform.localScale = Vector3.one * scale;
    }

    /// <summary>
    /// 读取ply文件(ascii或binary_little_endian)中vertex元素的坐标和颜色
    /// </summary>
    private static void ReadPly(string path, List<Vector3> points, List<Color> colors)
    {
        byte[] data = File.ReadAllBytes(path);
        int bodyStart;
        string format;
        List<PlyElement> elements = ReadHeader(data, out bodyStart, out format);

        if (format == "ascii")
        {
            AsciiReader reader = new AsciiReader(data, bodyStart);
            ReadElements(elements, points, colors, type => reader.Next());
        }
        else if (format == "binary_little_endian")
        {
            using (BinaryReader reader = new BinaryReader(new MemoryStream(data, bodyStart, data.Length - bodyStart)))
            {
                ReadElements(elements, points, colors, type => ReadBinary(reader, type));
            }
        }
        else
        {
            throw new NotSupportedException("不支持的ply格式 " + format);
        }
    }

    /// <summary>
    /// 解析文件头,返回元素列表和数据起始位置
    /// </summary>
    private static List<PlyElement> ReadHeader(byte[] data, out int bodyStart, out string format)
    {
        List<PlyElement> elements = new List<PlyElement>();
        format = null;
        bodyStart = -1;
        int lineStart = 0;
        bool first = true;

        while (lineStart < data.Length)
        {
            int lineEnd = Array.IndexOf(data, (byte)'\n', lineStart);
            if (lineEnd < 0)
            {
                lineEnd = data.Length;
            }
            string line = Encoding.ASCII.GetString(data, lineStart, lineEnd - lineStart).Trim();
            lineStart = lineEnd + 1;

            if (first)
            {
                if (line != "ply")
                {
                    throw new InvalidDataException("不是ply文件");
                }
                first = false;
                continue;
            }

            string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                continue;
            }

            if (words[0] == "end_header")
            {
                bodyStart = Math.Min(lineStart, data.Length);
                break;
            }
            else if (words[0] == "format")
            {
                format = words[1];
            }
            else if (words[0] == "element")
            {
                elements.Add(new PlyElement { name = words[1], count = int.Parse(words[2], CultureInfo.InvariantCulture) });
            }
            else if (words[0] == "property" && elements.Count > 0)
            {
                PlyElement element = elements[elements.Count - 1];
                if (words[1] == "list")
                {
                    element.properties.Add(new PlyProperty { name = words[4], type = words[3], isList = true, countType = words[2] });
                }
                else
                {
                    element.properties.Add(new PlyProperty { name = words[2], type = words[1] });
                }
            }
        }

        if (bodyStart < 0)
        {
            throw new InvalidDataException("ply文件头缺少end_header");
        }
        return elements;
    }

    /// <summary>
    /// 按顺序读取各元素,vertex之前的元素跳过,读完vertex后停止
    /// </summary>
    private static void ReadElements(List<PlyElement> elements, List<Vector3> points, List<Color> colors, Func<string, double> read)
    {
        foreach (PlyElement element in elements)
        {
            if (element.name != "vertex")
            {
                for (int i = 0; i < element.count; i++)
                {
                    foreach (PlyProperty property in element.properties)
                    {
                        ReadProperty(property, read);
                    }
                }
                continue;
            }

            int n = element.properties.Count;
            int x = element.properties.FindIndex(p => p.name == "x");
            int y = element.properties.FindIndex(p => p.name == "y");
            int z = element.properties.FindIndex(p => p.name == "z");
            int r = element.properties.FindIndex(p => p.name == "red");
            int g = element.properties.FindIndex(p => p.name == "green");
            int b = element.properties.FindIndex(p => p.name == "blue");
            int a = element.properties.FindIndex(p => p.name == "alpha");
            if (x < 0 || y < 0 || z < 0)
            {
                throw new InvalidDataException("vertex缺少x、y、z属性");
            }

            double[] values = new double[n];
            for (int i = 0; i < element.count; i++)
            {
                for (int k = 0; k < n; k++)
                {
                    values[k] = ReadProperty(element.properties[k], read);
                }
                points.Add(new Vector3((float)values[x], (float)values[y], (float)values[z]));
                colors.Add(new Color(
                    ColorValue(element, r, values),
                    ColorValue(element, g, values),
                    ColorValue(element, b, values),
                    ColorValue(element, a, values)));
            }
            return;
        }
    }

    /// <summary>
    /// 读取一个属性的值,列表属性读完后返回0
    /// </summary>
    private static double ReadProperty(PlyProperty property, Func<string, double> read)
    {
        if (!property.isList)
        {
            return read(property.type);
        }
        int count = (int)read(property.countType);
        for (int i = 0; i < count; i++)
        {
            read(property.type);
        }
        return 0;
    }

    /// <summary>
    /// 颜色分量:整数类型按0-255换算,浮点类型直接使用,没有该属性时为1
    /// </summary>
    private static float ColorValue(PlyElement element, int index, double[] values)
    {
        if (index < 0)
        {
            return 1f;
        }
        string type = element.properties[index].type;
        bool isFloat = type == "float" || type == "float32" || type == "double" || type == "float64";
        return isFloat ? (float)values[index] : (float)(values[index] / 255.0);
    }

    /// <summary>
    /// 按类型读取一个小端二进制值
    /// </summary>
    private static double ReadBinary(BinaryReader reader, string type)
    {
        switch (type)
        {
            case "char":
            case "int8":
                return reader.ReadSByte();
            case "uchar":
            case "uint8":
                return reader.ReadByte();
            case "short":
            case "int16":
                return reader.ReadInt16();
            case "ushort":
            case "uint16":
                return reader.ReadUInt16();
            case "int":
            case "int32":
                return reader.ReadInt32();
            case "uint":
            case "uint32":
                return reader.ReadUInt32();
            case "float":
            case "float32":
                return reader.ReadSingle();
            case "double":
            case "float64":
                return reader.ReadDouble();
            default:
                throw new InvalidDataException("未知的ply属性类型 " + type);
        }
    }

    /// <summary>
    /// 逐个读取ascii数据中以空白分隔的数值
    /// </summary>
    private class AsciiReader
    {
        private readonly byte[] data;
        private int position;

        public AsciiReader(byte[] data, int position)
        {
            this.data = data;
            this.position = position;
        }

        public double Next()
        {
            while (position < data.Length && data[position] <= (byte)' ')
            {
                position++;
            }
            int start = position;
            while (position < data.Length && data[position] > (byte)' ')
            {
                position++;
            }
            if (start == position)
            {
                throw new EndOfStreamException("ply数据不完整");
            }
            return double.Parse(Encoding.ASCII.GetString(data, start, position - start), NumberStyles.Float, CultureInfo.InvariantCulture);
        }
    }
}
