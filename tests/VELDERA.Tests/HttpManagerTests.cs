/*
 * Drives each HttpManager call against the local server from the base class and checks result
 * codes, returned fields, and that served files byte-match what was uploaded. Ask wraps any
 * callback-style call: it hands over a callback that records the code and data, then runs frames
 * until the code arrives. Most tests first log in through PublicKey and LogIn, then walk one
 * object through add, list, edit, publish and remove. The manager is the shared
 * HttpManager.Instance, so the constructor points BASE_URL back at the HTTPS port for every test.
 * The locale test repoints it elsewhere.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using BestHTTP;
using Newtonsoft.Json;
using UnityEngine;
using Xunit;

namespace VELDERA.Tests
{
    /// <summary>Every HttpManager operation against the running server stand-in.</summary>
    public class HttpManagerTests : ServerPlayer
    {
        /// <summary>
        /// Used only by Fetch, to download served files without going through HttpManager, so
        /// uploaded and downloaded bytes are compared independently of it.
        /// </summary>
        static readonly HttpClient web = new HttpClient();
        readonly HttpManager http;

        public HttpManagerTests()
        {
            http = HttpManager.Instance;
            // HttpManager.Instance is shared between tests, and
            // CoordinatesGoWithADecimalPointInACommaLocale overwrites BASE_URL. Each test must
            // therefore set the address again here.
            http.BASE_URL = "https://127.0.0.1:" + httpsPort;
        }

        /// <summary>
        /// Uploaded files come back as plain-HTTP URLs under /files/ on httpPort. Tests assert
        /// returned URLs start with this prefix before fetching them.
        /// </summary>
        string Files { get { return "http://127.0.0.1:" + httpPort + "/files/"; } }

        /// <summary>Sends one request and runs frames until its callback brings the code and data.</summary>
        (string code, T data) Ask<T>(Action<Action<string, T>> send)
        {
            string code = null;
            T data = default;
            // Data is stored before code because code doubles as the done flag. Once WaitUntil
            // sees a non-null code, data is already in place.
            send((c, d) => { data = d; code = c; });
            // A callback that never comes leaves code null, so the test fails here with "no
            // answer" after the limit of 10.
            Assert.True(runner.WaitUntil(() => code != null, 10), "no answer");
            return (code, data);
        }

        /// <summary>
        /// Adapts calls whose callback carries only a code to Ask&lt;object&gt;, passing null as
        /// the data and returning just the code.
        /// </summary>
        string Ask(Action<Action<string>> send) { return Ask<object>(done => send(c => done(c, null))).code; }

        RspPublicKey PublicKey()
        {
            var (code, key) = Ask<RspPublicKey>(done => http.getPublicKey(done.Invoke));
            Assert.Equal("0", code);
            return key;
        }

        void LogIn(string user, string password)
        {
            string key = PublicKey().publicKeyStr;
            // A fresh public key is fetched for every login, and the login must answer "0".
            Assert.Equal("0", Ask<RspLoginBean>(done => http.login(user, password, key, done.Invoke)).code);
        }

        string Png()
        {
            // A 4x4 texture with one red pixel gives a small, valid PNG. The GUID in "N" format
            // keeps each call's file name unique, so several pictures in one test never overwrite
            // each other.
            Texture2D texture = new Texture2D(4, 4);
            texture.SetPixel(1, 2, Color.red);
            string file = Path.Combine(Application.persistentDataPath, Guid.NewGuid().ToString("N") + ".png");
            File.WriteAllBytes(file, texture.EncodeToPNG());
            return file;
        }

        static byte[] Fetch(string url) { return web.GetByteArrayAsync(url).Result; }

        List<RspAllAreaBean.RspAreaBean> Areas()
        {
            var (code, all) = Ask<RspAllAreaBean>(done => http.findAllArea("118.794", "31.981", done.Invoke));
            Assert.Equal("0", code);
            // Guards that the server's totalOfAreas agrees with the number of areas it actually
            // returned.
            Assert.Equal(all.areas.Count, all.totalOfAreas);
            return all.areas;
        }

        List<RspAllExpPointOfAreaBean.RspExpPointOfAreaBean> Points(bool withSession)
        {
            var (code, all) = Ask<RspAllExpPointOfAreaBean>(done =>
            {
                // The flag picks between the session and no-session variants of the same query:
                // same coordinates, area "1".
                if (withSession) http.findAllExpPointOfArea("118.794", "31.981", "1", done.Invoke);
                else http.findAllExpPointOfAreaWithoutLogin("118.794", "31.981", "1", done.Invoke);
            });
            Assert.Equal("0", code);
            return all.experiencePointOfAreas;
        }

        [Fact]
        public void SessionComesFromLoginAndARegisteredUserCanLogIn()
        {
            // Before any login this call answers "401" with -1. That shows the session comes only
            // from login.
            Assert.Equal(("401", -1), Ask<int>(done => http.getExperiencePointPhotoCount("2", done.Invoke)));

            string key = PublicKey().publicKeyStr;
            var (code, user) = Ask<RspLoginBean>(done => http.register("visitor", "visit123", key, done.Invoke));
            // Registration answers "0000" where the other calls answer "0", so each assertion uses
            // the code its call returns.
            Assert.Equal("0000", code);
            Assert.Equal(("visitor", 1), (user.username, user.role));
            // Registering the same name again gives "1003" and null data.
            Assert.Equal(("1003", null), Ask<RspLoginBean>(done => http.register("visitor", "other", key, done.Invoke)));

            LogIn("visitor", "visit123");
            var (infoCode, info) = Ask<RspInfoBean>(done => http.getInfo(done.Invoke));
            Assert.Equal("0", infoCode);
            // userId arrives as a string while getInfo's id is numeric, hence the long.Parse
            // before comparing.
            Assert.Equal((long.Parse(user.userId), "visitor"), (info.id, info.name));
            // After login the same call that gave "401" now counts 3 photos for point "2".
            Assert.Equal(("0", 3), Ask<int>(done => http.getExperiencePointPhotoCount("2", done.Invoke)));

            var (bizCode, biz) = Ask<ReqGetBusinessList>(done => http.GetBizAndActList(118.794f, 31.981f, done.Invoke));
            Assert.Equal("0", bizCode);
            // Single makes the test fail unless exactly one business has this id and it holds
            // exactly one activity.
            Activity activity = biz.businessList.Single(b => b.id == "20213620000082").activityList.Single();
            Assert.Equal("20213620000101", activity.id);
            Assert.Equal(new[] { "20213620000201", "20213620000202" }, activity.mapList.Select(m => m.mapId));
        }

        [Fact]
        public void CoordinatesGoWithADecimalPointInACommaLocale()
        {
            // Port 0 lets the OS choose a free port. The listener never answers; it is only used
            // to read the request line the manager sends.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            http.BASE_URL = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port;
            CultureInfo culture = CultureInfo.CurrentCulture;
            // de-DE writes 118.794 as "118,794". The culture is restored right after the call
            // returns, so this only covers formatting done before the call returns.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try { http.GetBizAndActList(118.794f, 31.981f, (code, list) => { }); }
            finally { CultureInfo.CurrentCulture = culture; }
            Assert.True(runner.WaitUntil(() => listener.Pending(), 10), "no request");
            using (TcpClient client = listener.AcceptTcpClient())
                Assert.Contains("?longitude=118.794&latitude=31.981 ", new StreamReader(client.GetStream()).ReadLine());
            listener.Stop();
        }

        [Fact]
        public void AreaIsAddedListedEditedPublishedAndRemoved()
        {
            LogIn("admin", "admin123");
            string logo = Png();
            var (code, added) = Ask<RspEditAreaBean>(done => http.addNewArea("Hall", "New hall", "2 Plain Road", "118.8", "32.0", logo, done.Invoke));
            Assert.Equal("0", code);
            // A new area starts with enableStatus 0, and publishArea below turns it to 1.
            Assert.Equal(("Hall", 118.8, 0), (added.name, added.longitude, added.enableStatus));
            Assert.Equal(File.ReadAllBytes(logo), Fetch(added.logoUrl));
            Assert.Contains(Areas(), a => a.id == added.id && a.name == "Hall");

            // The manager takes ids as strings while the beans hold them as numbers.
            string id = added.id.ToString();
            var (editCode, edited) = Ask<RspEditAreaBean>(done => http.editArea("Hall 2", "Edited", "3 Plain Road", "118.9", "32.1", logo, id, done.Invoke));
            Assert.Equal(("0", "Hall 2"), (editCode, edited.name));
            var (publishCode, published) = Ask<RspEditAreaBean>(done => http.publishArea(id, done.Invoke));
            Assert.Equal(("0", 1), (publishCode, published.enableStatus));
            RspAllAreaBean.RspAreaBean listed = Areas().Single(a => a.id == added.id);
            Assert.Equal(("Hall 2", "3 Plain Road", 32.1, 1), (listed.name, listed.address, listed.latitude, listed.enableStatus));

            var (removeCode, removed) = Ask<RspEditAreaBean>(done => http.removeArea(id, done.Invoke));
            Assert.Equal(("0", added.id), (removeCode, removed.id));
            Assert.DoesNotContain(Areas(), a => a.id == added.id);
        }

        [Fact]
        public void ExperiencePointIsAddedEditedGivenContentBuiltPublishedAndRemoved()
        {
            // Point 2 must already be listed by the no-login variant before anything is added.
            Assert.Contains(Points(false), p => p.id == 2);
            LogIn("admin", "admin123");
            var (code, added) = Ask<RspEditExpPointOfAreaBean>(done => http.addNewExpPointOfArea("1", "Stage", "The stage", "118.7942", "31.9813", Png(), done.Invoke));
            Assert.Equal("0", code);
            Assert.Equal(("Stage", 0), (added.name, added.publishStatus));
            Assert.Contains(Points(true), p => p.id == added.id && p.name == "Stage");

            string id = added.id.ToString();
            var (editCode, edited) = Ask<RspEditExpPointOfAreaBean>(done => http.editExpPointOfArea("1", id, "Stage 2", "Moved", "118.7943", "31.9814", Png(), done.Invoke));
            Assert.Equal(("0", "Stage 2", 118.7943), (editCode, edited.name, edited.longitude));

            string content = "{\"list\":[]}";
            // Content upload and map building report success with "0" and null data.
            Assert.Equal(("0", null), Ask<string>(done => http.upLoadStudioContent(content, id, done.Invoke)));
            var (identifyCode, identify) = Ask<RspIdentifyBean>(done => http.getIdentifyConfig(id, done.Invoke));
            Assert.Equal(("0", added.id), (identifyCode, identify.constructOfMap.id));
            // The identify config points recognition at the server's /algorithm path on the
            // plain-HTTP port.
            Assert.Equal("http://127.0.0.1:" + httpPort + "/algorithm", identify.distinguishConfigure.url);
            Assert.Equal(content, System.Text.Encoding.UTF8.GetString(Fetch(identify.studioContent.contentUrl)));
            Assert.Equal(("0", null), Ask<string>(done => http.startBuildMap(id, done.Invoke)));
            var (publishCode, published) = Ask<RspEditExpPointOfAreaBean>(done => http.publishExpPoint(id, done.Invoke));
            Assert.Equal(("0", 1), (publishCode, published.publishStatus));
            RspAllExpPointOfAreaBean.RspExpPointOfAreaBean listed = Points(true).Single(p => p.id == added.id);
            // After startBuildMap and publishing, the listed point shows the edited name with
            // publishStatus 1 and statusOfCOM 1.
            Assert.Equal(("Stage 2", 1, 1), (listed.name, listed.publishStatus, listed.statusOfCOM));

            var (removeCode, removed) = Ask<RspEditExpPointOfAreaBean>(done => http.removeExpPoint(id, done.Invoke));
            Assert.Equal(("0", added.id), (removeCode, removed.id));
            // Checked with the no-login listing, so removal is visible without a session too.
            Assert.DoesNotContain(Points(false), p => p.id == added.id);
        }

        [Fact]
        public void UploadedLayoutIsTheFileTheMapConfigDownloads()
        {
            LogIn("admin", "admin123");
            var (before, none) = Ask<RspServerMapConfig>(done => http.GetDistinguishConfig("20213620000101", "20213620000202", done.Invoke));
            // Before any upload the map has no stored studio file, so the path is null.
            Assert.Equal(("0", null), (before, none.studioFileStoragePath));

            string layout = "{\"list\":[{\"id\":\"cube\",\"config\":{\"modelId\":\"20213620000401\"},\"position\":{\"x\":1.0,\"y\":0.0,\"z\":2.0},"
                + "\"rotation\":{\"x\":0.0,\"y\":0.0,\"z\":0.0,\"w\":1.0},\"scale\":{\"x\":1.0,\"y\":1.0,\"z\":1.0}}]}";
            // The layout JSON travels as a string field inside the serialized parameters, so it is
            // JSON inside JSON.
            string upload = JsonConvert.SerializeObject(new UploadStudioModelParams { activityId = "20213620000101", mapId = "20213620000202", studioFileName = "hall-b", studioFileContent = layout });
            Assert.Equal("0", Ask(done => http.UploadStudioModel(upload, done.Invoke)));

            var (code, config) = Ask<RspServerMapConfig>(done => http.GetDistinguishConfig("20213620000101", "20213620000202", done.Invoke));
            Assert.Equal(("0", "hall-b"), (code, config.studioFileName));
            Assert.StartsWith(Files, config.studioFileStoragePath);
            string cache = Path.Combine(Application.persistentDataPath, "lastOpen.json");
            // DownloadFile_json reports the HTTP status "200" as its code, not "0". The saved file
            // must equal the uploaded layout text exactly.
            Assert.Equal("200", Ask(done => http.DownloadFile_json(config.studioFileStoragePath, cache, done.Invoke)));
            Assert.Equal(layout, File.ReadAllText(cache));
        }

        [Fact]
        public void UploadedPhotoIsServedAtItsUrl()
        {
            LogIn("user", "user123");
            string photo = Png();
            string code = null, message = null;
            RspUploadImage image = null;
            // uploadPhoto's callback takes code, message and data, so Ask does not fit. Code is
            // still set last because it is the done flag.
            http.uploadPhoto(photo, (c, m, d) => { message = m; image = d; code = c; });
            Assert.True(runner.WaitUntil(() => code != null, 10), "no answer");
            Assert.Equal(("0000", "success"), (code, message));
            Assert.EndsWith(".png", image.name);
            Assert.StartsWith(Files, image.url);
            Assert.Equal(File.ReadAllBytes(photo), Fetch(image.url));
        }

        [Fact]
        public void ListedModelBundlesStreamToFiles()
        {
            LogIn("user", "user123");
            var (code, list) = Ask<ResourceModelList>(done => http.GetResourceModelList("20213620000082", done.Invoke));
            Assert.Equal("0", code);
            string url = list.resourceModelList.Single(m => m.modelId == "20213620000401").androidUrl;
            var (allCode, all) = Ask<RspAllModelsBean>(done => http.getAllModel(done.Invoke));
            Assert.Equal("0", allCode);
            RspModelBean model = all.models.Single(m => m.id == 20213620000402);

            string file = Path.Combine(Application.persistentDataPath, "401.bundle");
            float progress = 0;
            HTTPResponse response = null;
            object passed = null;
            // The 401 given here comes back as the third callback argument. The final progress
            // report must be 100.
            http.downLoadModelFile(url, file, 401, p => progress = p, (q, r, modelId) => { response = r; passed = modelId; });
            Assert.True(runner.WaitUntil(() => passed != null, 10), "no answer");
            Assert.Equal((200, 401, 100f), (response.StatusCode, (int)passed, progress));
            Assert.Equal(Fetch(url), File.ReadAllBytes(file));

            passed = null;
            // A null progress callback is passed. The same RspModelBean instance must come back,
            // checked by reference with Assert.Same.
            http.downLoadModelFile_config(model.androidUrl, file, model, null, (q, r, config) => passed = config);
            Assert.True(runner.WaitUntil(() => passed != null, 10), "no answer");
            Assert.Same(model, passed);
            Assert.Equal(Fetch(model.androidUrl), File.ReadAllBytes(file));
            Assert.Equal(model.androidSize, new FileInfo(file).Length);

            // Both callbacks of downLoadModelFileToLocal must receive this very GameObject.
            GameObject button = new GameObject("Btn_Download");
            GameObject progressed = null;
            passed = null;
            http.downLoadModelFileToLocal(url, file, button, (p, b) => progressed = b, (q, r, b) => passed = b);
            Assert.True(runner.WaitUntil(() => passed != null, 10), "no answer");
            Assert.Same(button, passed);
            Assert.Same(button, progressed);
            Assert.Equal(Fetch(url), File.ReadAllBytes(file));
        }
    }
}
