// Stand-in for the app's servers: the platform API under /jaltafenar/api (HttpManager) and /esurfingar/api (NetWorkManager).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Server
{
    /// <summary>
    /// Every endpoint answers HTTP 200 with {"code": string, "message": string, "data": ...}; the success
    /// code is "0", or "0000" for register and photo/upload/v2. Both prefixes serve every endpoint; all but
    /// publicKey, login, register, logout, findAllExperiencePointsOfArea and photo/upload/v2 (the mobile
    /// editor shares photos without that login) need the session cookie that login sets (code "401"
    /// without it). "{base}" in any answer becomes this server's HTTP origin.
    /// </summary>
    public static class PlatformApi
    {
        public const string Ok = "0";
        public const string OkUpload = "0000";
        public const string NotLoggedIn = "401";
        public const string WrongLogin = "1002";
        public const string UserExists = "1003";
        public const string NotFound = "1004";
        public const string BadRequest = "1005";
        public const string OldVersion = "1006";

        static readonly string[] Prefixes = { "jaltafenar", "esurfingar" };

        class Endpoint
        {
            public string method;
            public string path;
            public bool sessionFree;
            /// <summary>The data sent with a failure code: 0 for the int endpoint, else null.</summary>
            public object failData;
            public Func<Call, Reply> handler;
        }

        class Reply
        {
            public string code;
            public string message;
            public object data;
        }

        /// <summary>One request, read before the handler runs under the state's lock.</summary>
        class Call
        {
            public HttpContext context;
            public ServerState state;
            public UserData user;
            public string sessionId;
            public string body;
            public IFormCollection form;
            public Dictionary<string, byte[]> files = new Dictionary<string, byte[]>();
            public Dictionary<string, string> fileNames = new Dictionary<string, string>();

            public string Query(string name) { return context.Request.Query[name].ToString(); }
            public string Field(string name) { return form?[name].ToString() ?? ""; }

            public T Body<T>() where T : class
            {
                try
                {
                    return string.IsNullOrWhiteSpace(body) ? null : JsonConvert.DeserializeObject<T>(body);
                }
                catch (JsonException)
                {
                    return null;
                }
            }
        }

        static Reply Success(object data, string code = Ok)
        {
            return new Reply { code = code, message = "success", data = data };
        }

        static Reply Fail(string code, string message, object data = null)
        {
            return new Reply { code = code, message = message, data = data };
        }

        static readonly Endpoint[] Endpoints =
        {
            new Endpoint { method = "GET", path = "api/publicKey", sessionFree = true, handler = PublicKey },
            new Endpoint { method = "GET", path = "api/login", sessionFree = true, handler = Login },
            new Endpoint { method = "GET", path = "api/register", sessionFree = true, handler = Register },
            new Endpoint { method = "GET", path = "api/logout", sessionFree = true, handler = Logout },
            new Endpoint { method = "GET", path = "api/getBizAndActList", handler = GetBizAndActList },
            new Endpoint { method = "GET", path = "api/getDistinguishConfig", handler = GetDistinguishConfig },
            new Endpoint { method = "GET", path = "api/getResourceModelList", handler = GetResourceModelList },
            new Endpoint { method = "POST", path = "api/uploadStudioModel", handler = UploadStudioModel },
            new Endpoint { method = "POST", path = "api/photo/upload/v2", sessionFree = true, handler = UploadPhoto },
            new Endpoint { method = "POST", path = "api/addArea", handler = AddArea },
            new Endpoint { method = "POST", path = "api/editArea", handler = EditArea },
            new Endpoint { method = "POST", path = "api/removeArea", handler = RemoveArea },
            new Endpoint { method = "POST", path = "api/publishMyArea", handler = PublishArea },
            new Endpoint { method = "POST", path = "api/findMyAllAreas", handler = FindAllAreas },
            new Endpoint { method = "POST", path = "api/addExperiencePointOfArea", handler = AddPoint },
            new Endpoint { method = "POST", path = "api/editExperiencePointOfArea", handler = EditPoint },
            new Endpoint { method = "POST", path = "api/removeExperiencePointOfArea", handler = RemovePoint },
            new Endpoint { method = "POST", path = "api/publishExperiencePointOfArea", handler = PublishPoint },
            new Endpoint { method = "POST", path = "api/findAllExperiencePointsOfArea", sessionFree = true, handler = FindAllPoints },
            new Endpoint { method = "GET", path = "api/findMyAllModels", handler = FindAllModels },
            new Endpoint { method = "POST", path = "api/uploadStudioContent", handler = UploadStudioContent },
            new Endpoint { method = "GET", path = "api/findDROfExperiencePoint", handler = IdentifyConfig },
            new Endpoint { method = "POST", path = "api/startBuild", handler = StartBuild },
            new Endpoint { method = "GET", path = "api/countPhoto", failData = 0, handler = CountPhoto },
            new Endpoint { method = "GET", path = "api/getInfo", handler = GetInfo },
            new Endpoint { method = "GET", path = "api/getArNvigationMapInfo", handler = NavigationMapInfo },
            new Endpoint { method = "GET", path = "api/getBusinessResourceByMapId", handler = StoresByMapId },
            new Endpoint { method = "POST", path = "api/uploadBarrageContent", handler = UploadBarrage },
            new Endpoint { method = "GET", path = "api/getTextBarragesList", handler = BarragesList },
            new Endpoint { method = "POST", path = "version/check", sessionFree = true, handler = VersionCheck },
        };

        public static void Map(IEndpointRouteBuilder app, ServerState state)
        {
            foreach (string prefix in Prefixes)
            {
                foreach (Endpoint endpoint in Endpoints)
                {
                    Endpoint e = endpoint;
                    app.MapMethods("/" + prefix + "/" + endpoint.path, new[] { endpoint.method }, context => Handle(context, state, e));
                }
            }
        }

        static async Task Handle(HttpContext context, ServerState state, Endpoint endpoint)
        {
            Call call = new Call { context = context, state = state };
            call.sessionId = context.Request.Cookies[ServerState.SessionCookie];
            if (call.sessionId != null) state.Sessions.TryGetValue(call.sessionId, out call.user);
            if (context.Request.HasFormContentType)
            {
                call.form = await context.Request.ReadFormAsync();
                foreach (IFormFile file in call.form.Files)
                {
                    using (MemoryStream stream = new MemoryStream())
                    {
                        await file.CopyToAsync(stream);
                        call.files[file.Name] = stream.ToArray();
                        call.fileNames[file.Name] = file.FileName;
                    }
                }
            }
            else if (HttpMethods.IsPost(context.Request.Method))
            {
                using (StreamReader reader = new StreamReader(context.Request.Body))
                {
                    call.body = await reader.ReadToEndAsync();
                }
            }

            Reply reply;
            if (!endpoint.sessionFree && call.user == null)
            {
                reply = Fail(NotLoggedIn, "not logged in", endpoint.failData);
            }
            else
            {
                lock (state.Sync)
                {
                    reply = endpoint.handler(call);
                }
                if (reply.code != Ok && reply.code != OkUpload && reply.data == null) reply.data = endpoint.failData;
            }

            string json = JsonConvert.SerializeObject(new Envelope { code = reply.code, message = reply.message, data = reply.data })
                .Replace(ServerState.BasePlaceholder, state.BaseUrl);
            Console.WriteLine("[server] " + context.Request.Method + " " + context.Request.Path + " -> " + reply.code);
            context.Response.StatusCode = 200;
            context.Response.ContentType = "application/json; charset=utf-8";
            await context.Response.WriteAsync(json);
        }

        #region Login

        static Reply PublicKey(Call call)
        {
            return Success(new PublicKeyBean { publicKeyStr = call.state.PublicKeyString() });
        }

        static Reply Login(Call call)
        {
            UserData user = call.state.FindUser(call.Query("userName"));
            string password = call.state.DecryptPassword(call.Query("password"));
            if (user == null || password == null || password != user.password) return Fail(WrongLogin, "wrong user name or password");
            string sessionId = Convert.ToHexString(System.Security.Cryptography.RandomNumberGenerator.GetBytes(16));
            call.state.Sessions[sessionId] = user;
            call.context.Response.Cookies.Append(ServerState.SessionCookie, sessionId, new CookieOptions { Path = "/", HttpOnly = true });
            return Success(new LoginBean { userId = user.userId, username = user.username, role = user.role });
        }

        static Reply Register(Call call)
        {
            string name = call.Query("userName");
            string password = call.state.DecryptPassword(call.Query("password"));
            if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(password)) return Fail(BadRequest, "user name and encrypted password are required");
            if (call.state.FindUser(name) != null) return Fail(UserExists, "user " + name + " already exists");
            UserData user = new UserData { userId = call.state.NextId().ToString(CultureInfo.InvariantCulture), username = name, password = password, role = 1 };
            call.state.Data.users.Add(user);
            return Success(new LoginBean { userId = user.userId, username = user.username, role = user.role }, OkUpload);
        }

        static Reply Logout(Call call)
        {
            if (call.sessionId != null) call.state.Sessions.TryRemove(call.sessionId, out UserData _);
            call.context.Response.Cookies.Delete(ServerState.SessionCookie);
            return Success(null);
        }

        static Reply GetInfo(Call call)
        {
            UserData user = call.user;
            if (user == null) return Fail(NotLoggedIn, "not logged in");
            InfoBean info = user.info ?? new InfoBean { name = user.username };
            if (info.id == 0) long.TryParse(user.userId, out info.id);
            return Success(info);
        }

        static Reply VersionCheck(Call call)
        {
            ClientBean client = call.Body<ClientBean>();
            if (client == null || string.IsNullOrEmpty(client.clientVersion)) return Fail(BadRequest, "clientVersion is required");
            ClientVersionData versions = call.state.Data.clientVersion;
            ClientBean latest = new ClientBean { clientVersion = versions.latest };
            if (versions.supported.Contains(client.clientVersion) || client.clientVersion == versions.latest) return Success(latest);
            return Fail(OldVersion, "client version " + client.clientVersion + " is no longer supported; please update to " + versions.latest, latest);
        }

        #endregion

        #region Businesses, layouts and models

        static Reply GetBizAndActList(Call call)
        {
            return Success(new BusinessListBean { businessList = call.state.Data.businesses });
        }

        static Reply GetDistinguishConfig(Call call)
        {
            MapConfigData config = call.state.FindMapConfig(call.Query("activityId"), call.Query("mapId"));
            if (config == null) return Fail(NotFound, "no such activity and map");
            return Success(new ServerMapConfigBean
            {
                algorithmAddress = config.algorithmAddress,
                algorithmToken = config.algorithmToken,
                studioFileStoragePath = config.studioFileStoragePath,
                studioFileName = config.studioFileName,
                plyUrl = config.plyUrl,
                settingsUrl = config.settingsUrl,
            });
        }

        static bool KnownBusiness(ServerState state, string businessId)
        {
            return state.Data.businesses.Any(b => (string)b["id"] == businessId)
                || state.Data.navigation.businesses.Any(b => (string)b["businessId"] == businessId);
        }

        static Reply GetResourceModelList(Call call)
        {
            if (!KnownBusiness(call.state, call.Query("businessId"))) return Fail(NotFound, "no such business");
            return Success(new ResourceModelListBean { resourceModelList = call.state.Data.models.Select(ModelConfig).ToList() });
        }

        static ModelConfigBean ModelConfig(ModelData m)
        {
            return new ModelConfigBean
            {
                modelId = m.modelId,
                modelTitle = m.modelTitle,
                modelType = m.modelType,
                modelUrl = m.modelUrl,
                updateTime = m.updateTime,
                androidUrl = m.androidUrl,
                iosUrl = m.iosUrl,
                pcUrl = m.pcUrl,
                hwArUrl = m.hwArUrl,
                thumbnailUrl = m.thumbnailUrl,
                startFileRelativeUrl = m.startFileRelativeUrl,
                range = m.range,
            };
        }

        static readonly string[] ModelTypeNames = { "FbxModel", "ObjModel", "UnityAB", "Barrage" };

        static Reply FindAllModels(Call call)
        {
            List<ModelData> models = call.state.Data.models;
            AllModelsBean all = new AllModelsBean
            {
                modelTypes = models.GroupBy(m => m.modelType).OrderBy(g => g.Key).Select(g => new ModelTypeBean
                {
                    id = g.Key,
                    name = g.Key >= 0 && g.Key < ModelTypeNames.Length ? ModelTypeNames[g.Key] : g.Key.ToString(CultureInfo.InvariantCulture),
                    sizeOfModel = g.Count(),
                }).ToList(),
                models = models.Select(m =>
                {
                    long.TryParse(m.modelId, out long id);
                    return new ModelBean
                    {
                        id = id,
                        modelTypeId = m.modelType,
                        name = m.modelTitle,
                        description = m.description ?? "",
                        logoUrl = m.thumbnailUrl,
                        logoId = id,
                        androidUrl = m.androidUrl,
                        androidId = id,
                        androidName = FileName(m.androidUrl),
                        androidSize = call.state.Files.SizeOf(m.androidUrl),
                        webUrl = m.pcUrl,
                        webId = id,
                        webName = FileName(m.pcUrl),
                        webSize = call.state.Files.SizeOf(m.pcUrl),
                        iosUrl = m.iosUrl,
                        iosId = id,
                        iosName = FileName(m.iosUrl),
                        String = "",
                        iosSize = call.state.Files.SizeOf(m.iosUrl),
                        publishStatus = 1,
                    };
                }).ToList(),
            };
            return Success(all);
        }

        static string FileName(string url)
        {
            return string.IsNullOrEmpty(url) ? "" : url.Substring(url.LastIndexOf('/') + 1);
        }

        static Reply UploadStudioModel(Call call)
        {
            StudioModelParams p = call.Body<StudioModelParams>();
            if (p == null || p.studioFileContent == null) return Fail(BadRequest, "activityId, mapId and studioFileContent are required");
            MapConfigData config = call.state.FindMapConfig(p.activityId, p.mapId);
            if (config == null) return Fail(NotFound, "no such activity and map");
            call.state.SaveLayout(config, p.studioFileName, p.studioFileContent);
            return Success("saved");
        }

        static Reply UploadPhoto(Call call)
        {
            if (!call.files.TryGetValue("photo", out byte[] bytes) || bytes.Length == 0) return Fail(BadRequest, "the photo part is missing");
            string name = call.fileNames["photo"];
            if (string.IsNullOrEmpty(name)) name = "photo.png";
            string url = call.state.Files.SaveUpload("photos", name, bytes);
            string id = url.Substring(url.LastIndexOf('/') + 1).Split('_')[0];
            return Success(new UploadImageBean { id = id, contentId = "photo-" + id, name = name, url = url, lib = "photos" }, OkUpload);
        }

        #endregion

        #region Areas and experience points

        static bool TryDouble(string text, out double value)
        {
            return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
        }

        /// <summary>Metres between two longitude/latitude pairs.</summary>
        static double Distance(double lon1, double lat1, double lon2, double lat2)
        {
            double r = Math.PI / 180;
            double a = Math.Pow(Math.Sin((lat2 - lat1) * r / 2), 2) + Math.Cos(lat1 * r) * Math.Cos(lat2 * r) * Math.Pow(Math.Sin((lon2 - lon1) * r / 2), 2);
            return Math.Round(2 * 6371000 * Math.Asin(Math.Min(1, Math.Sqrt(a))), 1);
        }

        static AreaData FindArea(Call call, string id)
        {
            return long.TryParse(id, out long n) ? call.state.Data.areas.FirstOrDefault(a => a.id == n) : null;
        }

        static PointData FindPoint(Call call, string id)
        {
            return long.TryParse(id, out long n) ? call.state.Data.points.FirstOrDefault(p => p.id == n) : null;
        }

        static T FillArea<T>(ServerState state, AreaData a, T bean) where T : AreaBean
        {
            bean.address = a.address;
            bean.description = a.description;
            bean.enableStatus = a.enableStatus;
            bean.id = a.id;
            bean.latitude = a.latitude;
            bean.logoUrl = a.logoUrl;
            bean.longitude = a.longitude;
            bean.name = a.name;
            bean.updateTime = a.updateTime;
            bean.sizeOfExperiencePoint = state.Data.points.Count(p => p.areaId == a.id).ToString(CultureInfo.InvariantCulture);
            bean.logoId = a.logoId;
            return bean;
        }

        static T FillPoint<T>(PointData p, T bean) where T : PointBean
        {
            bean.id = p.id;
            bean.name = p.name;
            bean.description = p.description;
            bean.longitude = p.longitude;
            bean.latitude = p.latitude;
            bean.logoUrl = p.logoUrl;
            bean.updateTime = p.updateTime;
            bean.publishStatus = p.publishStatus;
            return bean;
        }

        /// <summary>Reads the multipart fields an area or point upload carries; the logo is optional for an edit.</summary>
        static string ReadPlace(Call call, bool logoRequired, out double longitude, out double latitude, out string logoUrl, out long logoId)
        {
            longitude = latitude = 0;
            logoUrl = null;
            logoId = 0;
            if (string.IsNullOrEmpty(call.Field("name"))) return "name is required";
            if (!TryDouble(call.Field("longitude"), out longitude) || !TryDouble(call.Field("latitude"), out latitude)) return "longitude and latitude must be numbers";
            if (call.files.TryGetValue("logoFile", out byte[] logo) && logo.Length > 0)
            {
                logoUrl = call.state.Files.SaveUpload("logos", call.fileNames["logoFile"], logo);
                logoId = call.state.NextId();
            }
            else if (logoRequired)
            {
                return "the logoFile part is missing";
            }
            return null;
        }

        static Reply AddArea(Call call)
        {
            string error = ReadPlace(call, true, out double lon, out double lat, out string logoUrl, out long logoId);
            if (error != null) return Fail(BadRequest, error);
            AreaData area = new AreaData
            {
                id = call.state.NextId(),
                name = call.Field("name"),
                description = call.Field("description"),
                address = call.Field("address"),
                longitude = lon,
                latitude = lat,
                logoUrl = logoUrl,
                logoId = logoId,
                updateTime = call.state.Now(),
            };
            call.state.Data.areas.Add(area);
            return Success(FillArea(call.state, area, new AreaBean()));
        }

        static Reply EditArea(Call call)
        {
            AreaData area = FindArea(call, call.Field("id"));
            if (area == null) return Fail(NotFound, "no such area");
            string error = ReadPlace(call, false, out double lon, out double lat, out string logoUrl, out long logoId);
            if (error != null) return Fail(BadRequest, error);
            area.name = call.Field("name");
            area.description = call.Field("description");
            area.address = call.Field("address");
            area.longitude = lon;
            area.latitude = lat;
            if (logoUrl != null)
            {
                area.logoUrl = logoUrl;
                area.logoId = logoId;
            }
            area.updateTime = call.state.Now();
            return Success(FillArea(call.state, area, new AreaBean()));
        }

        static Reply RemoveArea(Call call)
        {
            AreaData area = FindArea(call, call.Body<IdParams>()?.id);
            if (area == null) return Fail(NotFound, "no such area");
            AreaBean bean = FillArea(call.state, area, new AreaBean());
            call.state.Data.areas.Remove(area);
            call.state.Data.points.RemoveAll(p => p.areaId == area.id);
            return Success(bean);
        }

        static Reply PublishArea(Call call)
        {
            AreaData area = FindArea(call, call.Body<IdParams>()?.id);
            if (area == null) return Fail(NotFound, "no such area");
            area.enableStatus = 1;
            area.updateTime = call.state.Now();
            return Success(FillArea(call.state, area, new AreaBean()));
        }

        static Reply FindAllAreas(Call call)
        {
            LocationParams p = call.Body<LocationParams>();
            if (p == null || !TryDouble(p.longitude, out double lon) || !TryDouble(p.latitude, out double lat)) return Fail(BadRequest, "longitude and latitude must be numbers");
            List<AreaWithDistanceBean> areas = call.state.Data.areas.Select(a =>
            {
                AreaWithDistanceBean bean = FillArea(call.state, a, new AreaWithDistanceBean());
                bean.distance = Distance(lon, lat, a.longitude, a.latitude);
                return bean;
            }).OrderBy(a => a.distance).ToList();
            return Success(new AllAreaBean { areas = areas, totalOfAreas = areas.Count, totalOfExperiencePoint = call.state.Data.points.Count });
        }

        static Reply AddPoint(Call call)
        {
            AreaData area = FindArea(call, call.Field("areaId"));
            if (area == null) return Fail(NotFound, "no such area");
            string error = ReadPlace(call, true, out double lon, out double lat, out string logoUrl, out long _);
            if (error != null) return Fail(BadRequest, error);
            PointData point = new PointData
            {
                id = call.state.NextId(),
                areaId = area.id,
                name = call.Field("name"),
                description = call.Field("description"),
                longitude = lon,
                latitude = lat,
                logoUrl = logoUrl,
                updateTime = call.state.Now(),
                libNum = 1,
            };
            call.state.Data.points.Add(point);
            return Success(FillPoint(point, new PointBean()));
        }

        static Reply EditPoint(Call call)
        {
            PointData point = FindPoint(call, call.Field("id"));
            if (point == null) return Fail(NotFound, "no such experience point");
            AreaData area = FindArea(call, call.Field("areaId"));
            if (area == null) return Fail(NotFound, "no such area");
            string error = ReadPlace(call, false, out double lon, out double lat, out string logoUrl, out long _);
            if (error != null) return Fail(BadRequest, error);
            point.areaId = area.id;
            point.name = call.Field("name");
            point.description = call.Field("description");
            point.longitude = lon;
            point.latitude = lat;
            if (logoUrl != null) point.logoUrl = logoUrl;
            point.updateTime = call.state.Now();
            return Success(FillPoint(point, new PointBean()));
        }

        static Reply RemovePoint(Call call)
        {
            PointData point = FindPoint(call, call.Body<IdParams>()?.id);
            if (point == null) return Fail(NotFound, "no such experience point");
            call.state.Data.points.Remove(point);
            return Success(FillPoint(point, new PointBean()));
        }

        static Reply PublishPoint(Call call)
        {
            PointData point = FindPoint(call, call.Body<IdParams>()?.id);
            if (point == null) return Fail(NotFound, "no such experience point");
            point.publishStatus = 1;
            point.updateTime = call.state.Now();
            return Success(FillPoint(point, new PointBean()));
        }

        static Reply FindAllPoints(Call call)
        {
            PointLocationParams p = call.Body<PointLocationParams>();
            if (p == null || !TryDouble(p.longitude, out double lon) || !TryDouble(p.latitude, out double lat)) return Fail(BadRequest, "longitude and latitude must be numbers");
            if (!call.state.Data.areas.Any(a => a.id == p.areaId)) return Fail(NotFound, "no such area");
            List<PointWithDistanceBean> points = call.state.Data.points.Where(x => x.areaId == p.areaId).Select(x =>
            {
                PointWithDistanceBean bean = FillPoint(x, new PointWithDistanceBean());
                bean.distance = Distance(lon, lat, x.longitude, x.latitude);
                bean.statusOfCOM = x.statusOfCOM;
                return bean;
            }).OrderBy(x => x.distance).ToList();
            return Success(new AllPointBean { experiencePointOfAreas = points });
        }

        static Reply UploadStudioContent(Call call)
        {
            UploadStudioParams p = call.Body<UploadStudioParams>();
            if (p == null || string.IsNullOrEmpty(p.fileStr)) return Fail(BadRequest, "experiencePointId and fileStr are required");
            PointData point = call.state.Data.points.FirstOrDefault(x => x.id == p.experiencePointId);
            if (point == null) return Fail(NotFound, "no such experience point");
            byte[] content;
            try
            {
                content = Convert.FromBase64String(p.fileStr);
            }
            catch (FormatException)
            {
                return Fail(BadRequest, "fileStr is not Base64");
            }
            string name = "studio_" + point.id.ToString(CultureInfo.InvariantCulture) + ".json";
            string url = call.state.Files.SaveUpload("studio", name, content);
            long id = call.state.NextId();
            point.studioContent = new StudioContentBean { id = id, contentId = "studio-" + id.ToString(CultureInfo.InvariantCulture), contentUrl = url, contentName = name };
            return Success("uploaded");
        }

        static Reply IdentifyConfig(Call call)
        {
            PointData point = FindPoint(call, call.Query("experiencePointId"));
            if (point == null) return Fail(NotFound, "no such experience point");
            AlgorithmData algorithm = call.state.Data.algorithm;
            return Success(new IdentifyBean
            {
                constructOfMap = new ConstructOfMapBean { id = point.id, collectType = point.collectType, distinguishType = point.distinguishType, libNum = point.libNum },
                distinguishConfigure = new DistinguishConfigureBean { url = algorithm.url, token = algorithm.token },
                studioContent = point.studioContent,
            });
        }

        static Reply StartBuild(Call call)
        {
            StartBuildParams p = call.Body<StartBuildParams>();
            PointData point = p == null ? null : call.state.Data.points.FirstOrDefault(x => x.id == p.experienceId);
            if (point == null) return Fail(NotFound, "no such experience point");
            // No build runs here; the point is only marked with statusOfCOM 1 at once. No code in
            // this class raises photoCount, so countPhoto keeps answering the value from the data
            // file.
            point.statusOfCOM = 1;
            return Success("build started");
        }

        static Reply CountPhoto(Call call)
        {
            PointData point = FindPoint(call, call.Query("experiencePointId"));
            if (point == null) return Fail(NotFound, "no such experience point", 0);
            return Success(point.photoCount);
        }

        #endregion

        #region Navigation and barrages

        static Reply NavigationMapInfo(Call call)
        {
            NavigationData nav = call.state.Data.navigation;
            return Success(new NavigationBusinessListBean { algorithmUrl = nav.algorithmUrl, businesses = nav.businesses });
        }

        static Reply StoresByMapId(Call call)
        {
            string mapId = call.Query("mapId");
            JArray stores = new JArray(call.state.Data.navigation.stores.Where(s => (string)s["mapId"] == mapId));
            if (stores.Count == 0) return Fail(NotFound, "no stores on map " + mapId);
            return Success(stores);
        }

        static Reply UploadBarrage(Call call)
        {
            SendBarrageParams p = call.Body<SendBarrageParams>();
            if (p == null || string.IsNullOrEmpty(p.content)) return Fail(BadRequest, "the barrage content is empty");
            call.state.Data.barrages.Add(new BarrageData { activityId = p.activityId, barrageId = p.barrageId, content = p.content, date = call.state.Now() });
            return Success("saved");
        }

        static Reply BarragesList(Call call)
        {
            string activityId = call.Query("activityId");
            string barrageId = call.Query("barrageId");
            List<BarrageBean> list = call.state.Data.barrages.Where(b => b.activityId == activityId && b.barrageId == barrageId)
                .Select(b => new BarrageBean { content = b.content, date = b.date }).ToList();
            return Success(new BarragesListBean { barragesList = list });
        }

        #endregion
    }
}
