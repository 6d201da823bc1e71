// Stand-in for the app's servers: the files at absolute URLs (layouts, settings, model bundles, map and point-cloud zips, images, photos).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using StbImageWriteSharp;

namespace Server
{
    /// <summary>
    /// Serves "/files/{path}". A path is looked up in three places:
    /// "uploads/..." in the store folder; a file the server built at start; a file under data/files.
    /// At start every "{base}/files/..." URL written in the data is built, by its folder, unless
    /// data/files holds it: images/*.png (a blank image), maps/*.zip (a zip holding a plain PNG map),
    /// pointclouds/*.zip (a zip holding an ASCII .ply, a grid whose size follows from the map's name) and models/{modelId}.bundle (a zip holding
    /// the view data/models/{modelId}.json as assets/{name}.prefab, plus the hot-fix DLL when asked).
    /// </summary>
    public class FileStore
    {
        public const int MapSize = 512;

        readonly ServerState state;
        readonly Dictionary<string, byte[]> built = new Dictionary<string, byte[]>(StringComparer.Ordinal);

        public FileStore(ServerState state)
        {
            this.state = state;
            BuildReferencedFiles();
        }

        /// <summary>The bytes served at /files/{path}, with "{base}" filled in for JSON; null when absent.</summary>
        public byte[] Read(string path, out string contentType)
        {
            contentType = ContentType(path);
            if (string.IsNullOrEmpty(path) || path.Contains("..") || path.Contains('\\')) return null;
            byte[] bytes = null;
            if (path.StartsWith("uploads/", StringComparison.Ordinal))
            {
                string file = Path.Combine(state.StoreDir, path.Substring("uploads/".Length));
                if (File.Exists(file)) bytes = File.ReadAllBytes(file);
            }
            else if (built.TryGetValue(path, out byte[] b))
            {
                bytes = b;
            }
            else
            {
                string file = Path.Combine(state.DataDir, "files", path);
                if (File.Exists(file)) bytes = File.ReadAllBytes(file);
            }
            if (bytes != null && path.EndsWith(".json", StringComparison.OrdinalIgnoreCase))
            {
                bytes = Encoding.UTF8.GetBytes(Encoding.UTF8.GetString(bytes).Replace(ServerState.BasePlaceholder, state.BaseUrl));
            }
            return bytes;
        }

        /// <summary>Stores an uploaded file under the store folder and gives its URL (with "{base}").</summary>
        public string SaveUpload(string folder, string fileName, byte[] bytes)
        {
            string dir = Path.Combine(state.StoreDir, folder);
            Directory.CreateDirectory(dir);
            string name = state.NextId().ToString(CultureInfo.InvariantCulture) + "_" + ServerState.Safe(fileName);
            File.WriteAllBytes(Path.Combine(dir, name), bytes);
            return ServerState.BasePlaceholder + "/files/uploads/" + folder + "/" + name;
        }

        public long SizeOf(string url)
        {
            string prefix = ServerState.BasePlaceholder + "/files/";
            if (url == null || !url.StartsWith(prefix, StringComparison.Ordinal)) return 0;
            byte[] bytes = Read(url.Substring(prefix.Length), out string _);
            return bytes == null ? 0 : bytes.Length;
        }

        static string ContentType(string path)
        {
            switch (Path.GetExtension(path).ToLowerInvariant())
            {
                case ".json": return "application/json; charset=utf-8";
                case ".png": return "image/png";
                case ".jpg":
                case ".jpeg": return "image/jpeg";
                case ".zip": return "application/zip";
                case ".txt":
                case ".ply": return "text/plain; charset=utf-8";
                default: return "application/octet-stream";
            }
        }

        #region Built at start

        void BuildReferencedFiles()
        {
            List<string> texts = new List<string> { File.ReadAllText(Path.Combine(state.DataDir, "data.json")) };
            string filesDir = Path.Combine(state.DataDir, "files");
            if (Directory.Exists(filesDir))
            {
                texts.AddRange(Directory.GetFiles(filesDir, "*.json", SearchOption.AllDirectories).Select(File.ReadAllText));
            }
            Regex url = new Regex(@"\{base\}/files/([A-Za-z0-9_\-./]+)");
            foreach (string path in texts.SelectMany(t => url.Matches(t).Select(m => m.Groups[1].Value)).Distinct())
            {
                if (path.StartsWith("uploads/", StringComparison.Ordinal) || File.Exists(Path.Combine(filesDir, path))) continue;
                byte[] bytes = Build(path);
                if (bytes != null) built[path] = bytes;
                else Console.WriteLine("[server] warning: nothing to serve at /files/" + path);
            }
        }

        byte[] Build(string path)
        {
            string folder = path.Contains('/') ? path.Substring(0, path.IndexOf('/')) : "";
            string name = Path.GetFileNameWithoutExtension(path);
            string ext = Path.GetExtension(path).ToLowerInvariant();
            // Generated files carry no real content, unlike files the app's servers store. An
            // images URL gets a blank 64 by 64 light-grey PNG, and a maps URL gets a plain white
            // map with a grey border.
            if (folder == "images" && ext == ".png") return Png(64, 64, false);
            if (folder == "maps" && ext == ".zip") return Zip(new Dictionary<string, byte[]> { { name + ".png", Png(MapSize, MapSize, true) } });
            // The point-cloud grid size n is 2 plus the sum of the name's character codes modulo
            // 4, so n runs from 2 to 5 (8 to 125 points) and n - 1 in Ply is never zero. For a
            // name "ab", 97 + 98 = 195 and 195 % 4 = 3, so n = 5.
            if (folder == "pointclouds" && ext == ".zip") return Zip(new Dictionary<string, byte[]> { { name + ".ply", Ply(2 + name.Sum(c => c) % 4) } });
            if (folder == "models" && ext == ".bundle") return Bundle(name);
            return null;
        }

        /// <summary>A plain PNG: light grey, or for a map white with a grey border.</summary>
        static byte[] Png(int width, int height, bool map)
        {
            byte[] pixels = new byte[width * height * 3];
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    bool border = x < 4 || y < 4 || x >= width - 4 || y >= height - 4;
                    byte v = map ? (byte)(border ? 128 : 255) : (byte)200;
                    int i = (y * width + x) * 3;
                    pixels[i] = pixels[i + 1] = pixels[i + 2] = v;
                }
            }
            using (MemoryStream stream = new MemoryStream())
            {
                new ImageWriter().WritePng(pixels, width, height, ColorComponents.RedGreenBlue, stream);
                return stream.ToArray();
            }
        }

        /// <summary>An ASCII .ply with an n x n x n grid of coloured points.</summary>
        static byte[] Ply(int n)
        {
            StringBuilder b = new StringBuilder();
            b.Append("ply\nformat ascii 1.0\nelement vertex " + n * n * n + "\n");
            b.Append("property float x\nproperty float y\nproperty float z\n");
            b.Append("property uchar red\nproperty uchar green\nproperty uchar blue\nend_header\n");
            for (int x = 0; x < n; x++)
            {
                for (int y = 0; y < n; y++)
                {
                    for (int z = 0; z < n; z++)
                    {
                        b.AppendFormat(CultureInfo.InvariantCulture, "{0} {1} {2} {3} {4} {5}\n", x * 0.5f, y * 0.5f, z * 0.5f, x * 255 / (n - 1), y * 255 / (n - 1), z * 255 / (n - 1));
                    }
                }
            }
            return Encoding.ASCII.GetBytes(b.ToString());
        }

        static byte[] Zip(Dictionary<string, byte[]> entries)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                using (ZipArchive zip = new ZipArchive(stream, ZipArchiveMode.Create, true))
                {
                    foreach (KeyValuePair<string, byte[]> entry in entries)
                    {
                        using (Stream s = zip.CreateEntry(entry.Key).Open()) s.Write(entry.Value, 0, entry.Value.Length);
                    }
                }
                return stream.ToArray();
            }
        }

        byte[] Bundle(string modelId)
        {
            string viewFile = Path.Combine(state.DataDir, "models", modelId + ".json");
            if (!File.Exists(viewFile))
            {
                Console.WriteLine("[server] warning: no view " + viewFile + " for model bundle " + modelId);
                return null;
            }
            string view = File.ReadAllText(viewFile);
            string viewName = (string)Newtonsoft.Json.Linq.JObject.Parse(view)["name"] ?? modelId;
            Dictionary<string, byte[]> entries = new Dictionary<string, byte[]>
            {
                { "assets/" + viewName.ToLowerInvariant() + ".prefab", Encoding.UTF8.GetBytes(view) },
            };
            bool hotfix = File.Exists(Path.Combine(state.DataDir, "models", modelId + ".hotfix"))
                || state.Data.models.Any(m => m.modelId == modelId && m.hotfix);
            if (hotfix)
            {
                string dir = state.HotfixDir ?? AppContext.BaseDirectory;
                string dll = Path.Combine(dir, "HotFix_Project.dll");
                string pdb = Path.Combine(dir, "HotFix_Project.pdb");
                if (File.Exists(dll))
                {
                    entries["hotfix_project.dll.bytes"] = File.ReadAllBytes(dll);
                    if (File.Exists(pdb)) entries["hotfix_project.pdb.bytes"] = File.ReadAllBytes(pdb);
                }
                else
                {
                    Console.WriteLine("[server] warning: no " + dll + "; bundle " + modelId + " is built without the hot-fix DLL");
                }
            }
            return Zip(entries);
        }

        #endregion
    }
}
