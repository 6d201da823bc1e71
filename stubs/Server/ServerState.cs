// Stand-in for the app's servers: one running instance's data, uploads, sessions, RSA key and TLS certificate.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using Newtonsoft.Json;

namespace Server
{
    public class ServerState
    {
        public const string SessionCookie = "SESSION";
        public const string BasePlaceholder = "{base}";

        public readonly object Sync = new object();
        public string DataDir { get; }
        public string StoreDir { get; }
        public string HotfixDir { get; }
        /// <summary>The store folder was made for this run and goes with it.</summary>
        public bool OwnsStore { get; internal set; }
        public DataFile Data { get; }
        public RSA Rsa { get; } = RSA.Create(2048);
        public FileStore Files { get; }
        public int HttpPort { get; internal set; }
        public int HttpsPort { get; internal set; }
        /// <summary>What "{base}" in the data stands for: the plain-HTTP origin of this server.</summary>
        public string BaseUrl { get { return "http://127.0.0.1:" + HttpPort; } }

        /// <summary>Session id → user, set by login.</summary>
        public readonly ConcurrentDictionary<string, UserData> Sessions = new ConcurrentDictionary<string, UserData>();
        /// <summary>Where the algorithm stand-in last put the user, in map pixels.</summary>
        public double[] LastPosition;

        long nextId;

        public ServerState(string dataDir, string storeDir, string hotfixDir)
        {
            DataDir = Path.GetFullPath(dataDir);
            StoreDir = Path.GetFullPath(storeDir);
            HotfixDir = hotfixDir;
            Directory.CreateDirectory(StoreDir);
            string dataFile = Path.Combine(DataDir, "data.json");
            if (!File.Exists(dataFile)) throw new FileNotFoundException("No data file", dataFile);
            Data = JsonConvert.DeserializeObject<DataFile>(File.ReadAllText(dataFile)) ?? new DataFile();
            LastPosition = Data.algorithm.start.Take(2).ToArray();
            nextId = Math.Max(Data.areas.Select(a => a.id).DefaultIfEmpty(0).Max(), Data.points.Select(p => p.id).DefaultIfEmpty(0).Max()) + 1;
            ReloadSavedLayouts();
            Files = new FileStore(this);
        }

        public long NextId()
        {
            return Interlocked.Increment(ref nextId) - 1;
        }

        public string Now()
        {
            return DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
        }

        /// <summary>The public key as the app reads it: Base64 of the X.509 SubjectPublicKeyInfo DER.</summary>
        public string PublicKeyString()
        {
            return Convert.ToBase64String(Rsa.ExportSubjectPublicKeyInfo());
        }

        /// <summary>Decrypts a Base64 PKCS#1 v1.5 password; a '+' that arrived raw was decoded to ' '.</summary>
        public string DecryptPassword(string cipher)
        {
            if (string.IsNullOrEmpty(cipher)) return null;
            try
            {
                byte[] bytes = Convert.FromBase64String(cipher.Replace(' ', '+'));
                return Encoding.UTF8.GetString(Rsa.Decrypt(bytes, RSAEncryptionPadding.Pkcs1));
            }
            catch (FormatException)
            {
                return null;
            }
            catch (CryptographicException)
            {
                return null;
            }
        }

        public UserData FindUser(string userName)
        {
            return Data.users.FirstOrDefault(u => u.username == userName);
        }

        public MapConfigData FindMapConfig(string activityId, string mapId)
        {
            return Data.mapConfigs.FirstOrDefault(m => m.activityId == activityId && m.mapId == mapId);
        }

        /// <summary>A self-signed certificate for 127.0.0.1 and localhost, made in memory.</summary>
        public static X509Certificate2 MakeCertificate()
        {
            using (RSA key = RSA.Create(2048))
            {
                CertificateRequest request = new CertificateRequest("CN=127.0.0.1", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
                SubjectAlternativeNameBuilder names = new SubjectAlternativeNameBuilder();
                names.AddIpAddress(System.Net.IPAddress.Loopback);
                names.AddDnsName("localhost");
                request.CertificateExtensions.Add(names.Build());
                request.CertificateExtensions.Add(new X509BasicConstraintsExtension(false, false, 0, false));
                request.CertificateExtensions.Add(new X509EnhancedKeyUsageExtension(new OidCollection { new Oid("1.3.6.1.5.5.7.3.1") }, false));
                using (X509Certificate2 cert = request.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddYears(1)))
                {
                    return X509CertificateLoader.LoadPkcs12(cert.Export(X509ContentType.Pfx), null);
                }
            }
        }

        #region Saved layouts

        public string LayoutFileName(string activityId, string mapId)
        {
            return Safe(activityId) + "_" + Safe(mapId);
        }

        /// <summary>Stores an uploaded layout; from then on getDistinguishConfig points at it.</summary>
        public void SaveLayout(MapConfigData config, string name, string content)
        {
            string dir = Path.Combine(StoreDir, "layouts");
            Directory.CreateDirectory(dir);
            string file = LayoutFileName(config.activityId, config.mapId);
            File.WriteAllText(Path.Combine(dir, file + ".json"), content, new UTF8Encoding(false));
            File.WriteAllText(Path.Combine(dir, file + ".name"), name ?? "", new UTF8Encoding(false));
            config.studioFileStoragePath = BasePlaceholder + "/files/uploads/layouts/" + file + ".json";
            config.studioFileName = string.IsNullOrEmpty(name) ? file : name;
        }

        /// <summary>Layouts already in the store folder (from an earlier run) win over the data file's.</summary>
        void ReloadSavedLayouts()
        {
            string dir = Path.Combine(StoreDir, "layouts");
            if (!Directory.Exists(dir)) return;
            foreach (MapConfigData config in Data.mapConfigs)
            {
                string file = LayoutFileName(config.activityId, config.mapId);
                if (!File.Exists(Path.Combine(dir, file + ".json"))) continue;
                string nameFile = Path.Combine(dir, file + ".name");
                string name = File.Exists(nameFile) ? File.ReadAllText(nameFile) : "";
                config.studioFileStoragePath = BasePlaceholder + "/files/uploads/layouts/" + file + ".json";
                config.studioFileName = string.IsNullOrEmpty(name) ? file : name;
            }
        }

        #endregion

        /// <summary>Keeps letters, digits, '-', '_' and '.' of a name given by a client.</summary>
        public static string Safe(string name)
        {
            if (string.IsNullOrEmpty(name)) return "_";
            StringBuilder b = new StringBuilder();
            foreach (char c in Path.GetFileName(name)) b.Append(char.IsLetterOrDigit(c) || c == '-' || c == '_' || c == '.' ? c : '_');
            string s = b.ToString().TrimStart('.');
            return s.Length == 0 ? "_" : s;
        }
    }
}
