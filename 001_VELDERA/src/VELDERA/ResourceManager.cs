/*
 * Loads 3D models for scene layouts from memory, from the device or from a server, and hands each
 * requester its own copy through a callback. LoadSceneLayoutModel is the entry point. It serves
 * copies from cacheAssets, or queues callbacks in downLoadingCache while a model id is in flight.
 * Otherwise it first tries a local file whose record in cacheModels matches the requested
 * updateTime, and downloads the model if that fails. Asset bundles are opened with
 * AssetBundle.LoadFromFile, while FBX and OBJ archives are unzipped and read through TriLib; both
 * paths cache a template object and then drain the queued callbacks. cacheModels is persisted as
 * JSON under the persistent data path, and Init must run before any load.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using System;
using UnityEngine.Networking;
using TriLibCore;
using ICSharpCode.SharpZipLib.Zip;
using Newtonsoft.Json;

namespace VELDERA
{
    /// <summary>
    /// 资源下载管理器
    /// 
    /// 1.一次启动下载同一个模型只允许下载一次（加载失败后可再次请求下载），
    /// 2.若文件已经存在，通过缓存判断是否需要读取本地模型给上层，超时继续下载重新读取
    /// </summary>
    public class ResourceManager : VELDERA.Singleton<ResourceManager>
    {
        //本地路径
        //模型列表的缓存文件名
        private string cacheFileName = "cacheModelsListPath.json";


        /// <summary>
        /// Keyed by modelId. Each record is the config saved after a successful download; its url
        /// field holds the local file path rather than the server address, plus the updateTime used
        /// to decide whether that file can be reused.
        /// </summary>
        Dictionary<string, ModelConfig> cacheModels;//缓存模型信息
        /// <summary>
        /// Keyed by modelId; holds one loaded template per model, which is never handed out itself,
        /// only copied with Instantiate for each request.
        /// </summary>
        Dictionary<string, GameObject> cacheAssets;  //用来下载的缓存模型

        //记录正在下载的
        //返回给上屋需要调用的
        Dictionary<string, List<Action<GameObject>>> downLoadingCache;

        /// <summary>
        /// Host for coroutines; set by Init and used by LoadFbxOrObj to start the instancing
        /// coroutine.
        /// </summary>
        private MonoBehaviour _monoBehaviour;

        private string _rootFile = "";

        /// <summary>
        /// 统一使用这个获取需要存储信息的位置
        /// </summary>
        string localFileRoot
        {
            get
            {
                // Application.persistentDataPath is read once on first use and reused afterwards,
                // so the cache file and every downloaded model share one root.
                if (string.IsNullOrEmpty(_rootFile))
                {
                    _rootFile = Application.persistentDataPath;
                }
                return _rootFile;
            }
        }
        /// <summary>
        /// 需要MB才能开启协程
        /// </summary>
        /// <returns></returns>
        public void Init(MonoBehaviour _mono)
        {
            _monoBehaviour = _mono;
            // Init must be called before any other member: the three dictionaries stay null until
            // it runs, and every load path reads them.
            string cacheFile = Path.Combine(localFileRoot, cacheFileName);

            //如果不存在，创建文件
            if (!File.Exists(cacheFile))
            {
                // Close releases the handle from File.Create straight away, so later WriteFile
                // calls on the same path are not held up by an open stream.
                File.Create(cacheFile).Close();
                cacheModels = new Dictionary<string, ModelConfig>();
            }
            else//如果存在文件，判断模型文件是否为空
            {
                string str = FileHelper.ReadFile(cacheFile);

                //读取用于记录之前下载的数据
                if (!string.IsNullOrEmpty(str))
                {
                    // A file holding the JSON literal null deserializes to null, which the next
                    // check replaces with an empty dictionary; malformed JSON is not caught here
                    // and throws out of Init.
                    cacheModels = JsonConvert.DeserializeObject<Dictionary<string, ModelConfig>>(str);

                    if (cacheModels == null)
                    {
                        cacheModels = new Dictionary<string, ModelConfig>();
                    }
                }
                else
                {
                    cacheModels = new Dictionary<string, ModelConfig>();
                }
            }

            // In-memory templates and pending callbacks always start empty, since only the record
            // file survives a restart.
            cacheAssets = new Dictionary<string, GameObject>();

            downLoadingCache = new Dictionary<string, List<Action<GameObject>>>();
        }

        /// <summary>
        /// 加载Fbx或者Obj模型
        /// </summary>
        /// <param name="config"></param>
        public void LoadFbxOrObj(ModelConfig config)
        {
            //错误回调，trilib下载插件
            Action<IContextualizedError> onError = delegate (IContextualizedError error)
            {
                Debug.LogError(error.GetInnerException().Message);
                // LoadFail releases every callback queued for this id with null, so a later
                // request starts a fresh load.
                LoadFail(config);
            };

            Action<AssetLoaderContext, float> onProgress = delegate (AssetLoaderContext cont, float progress)
             {
                 // The loaded object is only passed on once TriLib reports full progress; the root
                 // object from the context becomes the cached template.
                 if (progress >= 1)
                 {
                     _monoBehaviour.StartCoroutine(InstanceGameObjectFormTrilib(config,cont.RootGameObject));
                 }
             };
            // The file path comes from GetModelPlatformUrl, so config must already carry the local
            // path of the extracted .fbx or .obj, not a server url.
            var options = AssetLoader.CreateDefaultLoaderOptions();
            //Loading as game object.
            AssetLoader.LoadModelFromFile(GetModelPlatformUrl(config), null, null, onProgress, onError, null, options);
        }
        /// <summary>
        /// 实例化 Fbx Obj类型的GameObject给缓存
        /// 并把之前需要回调的实例化出来
        /// </summary>
        /// <param name="go"></param>
        /// <returns></returns>
        IEnumerator  InstanceGameObjectFormTrilib(ModelConfig config,GameObject go)
        {
            //延迟一帧 在InstanceGameObjectFormTrilib里挪动模型中心点到obj下面，
            //只需要挪动一次（引用传递）所有再加载的都能正确显示，这太ST的HACK了
            yield return null;
            // Dictionary.Add throws if this id already has a cached template.
            cacheAssets.Add(config.modelId, go);
            List<Action<GameObject>> list;
            if (downLoadingCache.TryGetValue(config.modelId, out list))
            {
                for (int i = 0; i < list.Count; i++)
                {
                    Action<GameObject> callBack = list[i];

                    // Each waiting caller gets its own copy, made and activated before the
                    // template's renderers are switched off below, so the copies stay visible.
                    GameObject model = GameObject.Instantiate(go);

                    model.SetActive(true);

                    if (callBack != null)
                    {
                        callBack(model);
                    }
                }
                downLoadingCache.Remove(config.modelId);
            }
            // The template stays in the scene with its mesh renderers disabled; cache hits in
            // LoadSceneLayoutModel turn them back on for each copy.
            SetActiveForMeshRender(go, false);
        }

        void SetActiveForMeshRender(GameObject go,bool active)
        {
            // GetComponentsInChildren without arguments skips inactive children, so renderers
            // under inactive objects keep their state.
            var renders = go.GetComponentsInChildren<MeshRenderer>();
            foreach (var item in renders)
            {
                item.enabled = active;
            }
        }

        /// <summary>
        /// 加载失败:结束下载中状态,并回调null给等待的上层,之后的请求重新下载
        /// </summary>
        /// <param name="config"></param>
        void LoadFail(ModelConfig config)
        {
            List<Action<GameObject>> list;
            if (downLoadingCache.TryGetValue(config.modelId, out list))
            {
                // The entry is removed before the callbacks run, so a callback that requests the
                // same model again begins a new load instead of joining this list. Ids with
                // nothing pending are ignored.
                downLoadingCache.Remove(config.modelId);
                for (int i = 0; i < list.Count; i++)
                {
                    list[i]?.Invoke(null);
                }
            }
        }

        /// <summary>
        /// 通过本地AB加载模型
        /// </summary>
        /// <param name="config"></param>
        bool LoadGameObjectByLocalAB(ModelConfig config)
        {
            Debug.LogFormat("local url = {0}", GetModelPlatformUrl(config));
            // Returns false only when the bundle cannot be opened; the caller then falls back to
            // downloading or retrying.
            AssetBundle ab = AssetBundle.LoadFromFile(GetModelPlatformUrl(config));
            if (ab == null)
            {
                //如果仍然加载失败，可能是下载失败，模型有问题
                return false;
            }

            string[] names = ab.GetAllAssetNames();

            Debug.LogError(names.Length);

            for (int i = 0; i < names.Length; i++)
            {
                Debug.LogFormat("assetName = {0}", names[i]);
                Debug.LogError(names[i]);
            }

            if (names.Length > 0) //理论上加载来就一个模型
            {
                // Only the first asset name is loaded as the model template; any further assets in
                // the bundle are logged but not used.
                GameObject loadedModel = ab.LoadAsset<GameObject>(names[0]);
                if (loadedModel != null)
                {
                    // Unlike the TriLib path, the template's renderers are left on and the copies
                    // are not explicitly activated.
                    cacheAssets.Add(config.modelId, loadedModel);

                    List<Action<GameObject>> list;
                    if (downLoadingCache.TryGetValue(config.modelId, out list))
                    {
                        for (int i = 0; i < list.Count; i++)
                        {
                            Action<GameObject> callBack = list[i];

                            GameObject model = GameObject.Instantiate(loadedModel);

                            callBack?.Invoke(model);
                        }
                        downLoadingCache.Remove(config.modelId);
                    }
                }
            }
            // Unload(false) frees the bundle but leaves the loaded template and its instances in
            // place, which is why the template can still be copied on later cache hits.
            ab.Unload(false);
            return true;
        }
        /// <summary>
        /// 加载Scene上面的模型
        /// </summary>
        /// <param name="config"></param>
        /// <param name="callBack"></param>
        public void LoadSceneLayoutModel(ModelConfig config, Action<GameObject> callBack)
        {
            // There are three outcomes. A cached template gives an immediate copy. An id that is
            // already loading just queues the callback. A new id is registered and then loaded
            // from disk or from the server.
            Debug.Log("AddModel Find Asset on Caches");
            //优先从缓存拿
            if (cacheAssets.TryGetValue(config.modelId, out GameObject result))
            {
                Debug.Log("AddModel Instance GameObject From Cache");
                GameObject go = GameObject.Instantiate(result);
                // Templates from the TriLib path have their renderers disabled, so each copy turns
                // them back on before it is returned.
                SetActiveForMeshRender(go, true);
                if (callBack != null)
                {
                    callBack(go);
                }
            }
            else
            {
                //正在下载的不需要下载
                if (downLoadingCache.TryGetValue(config.modelId, out List<Action<GameObject>> list))
                {
                    // The callback is only queued; it runs when the in-flight load finishes, with
                    // a copy on success or with null through LoadFail.
                    list.Add(callBack);
                }
                else
                {
                    //新的要下载的
                    list = new List<Action<GameObject>>();
                    // The id is registered before any loading starts because every loader delivers
                    // its result by draining this list. A load that finishes synchronously, as the
                    // asset bundle path does, would otherwise find no callers.
                    downLoadingCache.Add(config.modelId, list);
                    list.Add(callBack);
                    //如果能从本地读取则读取本地
                    if (LoadModelFromLocal(config))
                    {
                        // Nothing else is needed here: the local loaders have already served, or
                        // will serve, the queued callbacks.
                        return;
                    }
                    else
                    {
                        //从服务器读取
                        DownLoadModel(config);
                    }
                }
            }
        }
        /// <summary>
        /// 从本地读取模型是否存在，并且判断更新时间与传进来的是否一致
        /// </summary>
        /// <param name="config"></param>
        /// <returns></returns>
        bool LoadModelFromLocal(ModelConfig config)
        {
            // A local file is reused only when a saved record exists with exactly the same
            // updateTime and its stored path still exists. For example, a record with updateTime A
            // and a request with updateTime B forces a new download, which then overwrites the
            // record.
            if (cacheModels.TryGetValue(config.modelId, out ModelConfig configT))
            {
                //如果时间一致  说明存在重复使用的情况
                if (config.updateTime == configT.updateTime)
                {
                    // The type comes from the request, but the path comes from the saved record,
                    // because the record's url field holds the local file path.
                    if (config.modelType == ModelType.UnityAB || config.modelType == ModelType.Barrage)
                    {
                        //存在文件
                        if (File.Exists(GetModelPlatformUrl(configT)))
                        {
                            // An unreadable bundle returns false here, which sends the caller on
                            // to download the model again.
                            return LoadGameObjectByLocalAB(configT);
                        }
                    }
                    else if (config.modelType == ModelType.FbxModel || config.modelType == ModelType.ObjModel)
                    {
                        //存在文件
                        if (File.Exists(GetModelPlatformUrl(configT)))
                        {
                            // TriLib loads asynchronously, so true only means the load was
                            // started; errors arrive later through LoadFail.
                            LoadFbxOrObj(configT);
                            return true;
                        }
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// 下载到本地并更新缓存成功对象
        /// </summary>
        /// <param name="config"></param>
        void UnpdateLocalCache(ModelConfig config)
        {
            //将数据记录到缓存文件
            if (cacheModels.ContainsKey(config.modelId))
            {
                //如果缓存文件存在这个模型的ID则覆盖
                cacheModels[config.modelId] = config;
            }
            else
            {
                //不存在则添加
                cacheModels.Add(config.modelId, config);
            }

            //以json记录到本地
            string str = JsonConvert.SerializeObject(cacheModels);
            // The whole dictionary is rewritten on each update, which keeps the file in step with
            // memory for the next Init.
            FileHelper.WriteFile(Path.Combine(localFileRoot, cacheFileName), str);
        }
        /// <summary>
        /// 判断是否为AB类型的模型
        /// </summary>
        /// <param name="config"></param>
        /// <returns></returns>
        bool CheckIsAB(ModelConfig config)
        {
            if (config.modelType == ModelType.UnityAB || config.modelType == ModelType.Barrage) return true;
            else return false;
        }
        /// <summary>
        /// 从服务器上下载模型
        /// </summary>
        /// <param name="config"></param>
        void DownLoadModel(ModelConfig config)
        {
            Debug.Log("AddModel NetWork DownLoad");
            //本地存储名字
            string localPath = Path.Combine(localFileRoot, "AB_" + config.modelId);

            // Files are stored as AB_ plus the model id under the persistent root, and FBX and OBJ
            // downloads get .zip because they are archives to extract. For example, id 42 of type
            // FbxModel is saved as AB_42.zip and extracted into folder AB_42.
            if (config.modelType == ModelType.FbxModel || config.modelType == ModelType.ObjModel)
            {
                localPath += ".zip";
            }
            // A failed download is logged and then handled like a finished one, so the loading
            // step below decides whether to retry or fail.
            NetWorkManager.Instance.DownloadFile(GetModelPlatformUrl(config), localPath, (bool b, string _localPath) =>
            {
                //下载失败
                if (!b)
                {
                    Debug.LogErrorFormat("Download fail url = {0}", GetModelPlatformUrl(config));
                }

                if (CheckIsAB(config))
                {
                    // A deep copy takes the local path, so config keeps the server url for a retry
                    // while the saved record points at the file on disk.
                    ModelConfig config2 = Utils.Instance.DeepCopy(config);
                    //调用从本地读取AB，因为我是通过url是否为空判断平台，所以这里将本地的路径赋值进去
                    SetModelPlatformUrl(ref config2, localPath);

                    //判断本地是否加载成功
                    if (LoadGameObjectByLocalAB(config2))
                    {
                        //下载成功 缓存到本地
                        UnpdateLocalCache(config2);
                    }
                    else
                    {
                        //小于三次递归调用 大于三次抛出异常
                        if (config.downLoadTimes <= 3)
                        {
                            // The counter lives on the request's config, so retries accumulate
                            // across calls. Starting from 0, the check passes at 0, 1, 2 and 3,
                            // which allows up to four extra downloads before LoadFail.
                            config.downLoadTimes++;
                            DownLoadModel(config);
                        }
                        else
                        {
                            Debug.LogError("AddModel DownLoad Fail Check Ab");
                            LoadFail(config);
                        }
                    }
                }
                else if (config.modelType == ModelType.FbxModel || config.modelType == ModelType.ObjModel)
                {
                    // Archives are recorded in the cache only after extraction succeeds, inside
                    // UnZipAndLoadModel.
                    UnZipAndLoadModel(localPath, config);
                }
            });
        }

        /// <summary>
        /// 本地存储路径
        /// </summary>
        /// <param name="localPath"></param>
        /// <param name="config"></param>
        void UnZipAndLoadModel(string localPath, ModelConfig config)
        {
            //localpath:xxxx.zip 去掉zip作为解压文件夹
            string filePath = localPath.Replace(".zip", "");

            //路由解压 把模型结构文件携带信息
            UnzipFile(localPath, filePath, (bool ub, List<string> files) =>
            {
                //如果解压成功 记录本地数据
                if (ub)
                {
                    // The chosen file is the last extracted entry whose name contains
                    // startFileRelativeUrl and ends in .obj or .fbx, compared case-insensitively;
                    // an empty startFileRelativeUrl matches every entry. If nothing matches,
                    // fileName stays empty and the path below is the extraction folder itself.
                    string fileName = "";
                    //判断远程结构文件，这个值可能为空取打包压缩包里的obj文件
                    foreach (var item in files)
                    {
                        if (item.Contains(config.startFileRelativeUrl))
                        {
                            //判断模型文件类型
                            if (Path.GetExtension(item).ToLower() == ".obj" || Path.GetExtension(item).ToLower() == ".fbx")
                            {
                                fileName = item;
                            }
                        }
                    }

                    Debug.Log("解压完成！");

                    // The copy carries the path of the extracted model file, and that path is
                    // saved and passed to TriLib; the record is written before TriLib has
                    // confirmed that the file loads.
                    ModelConfig config2 = Utils.Instance.DeepCopy(config);

                    //解压目录 + 解压出来的文件名
                    filePath = Path.Combine(filePath, fileName);
                    //赋值给fbx Obj 特殊类型
                    SetModelPlatformUrl(ref config2, filePath);

                    UnpdateLocalCache(config2);

                    LoadFbxOrObj(config2);
                }
                else
                {
                    // A failed extraction releases waiting callbacks with null; nothing is
                    // recorded, so the next request downloads again.
                    LoadFail(config);
                }
            });
        }
        /// <summary>
        /// 解压文件
        /// </summary>
        /// <param name="zipPath"></param>
        /// <param name="localPath"></param>
        void UnzipFile(string zipPath, string localPath, Action<bool, List<string>> callBack, bool delete = true)
        {
            // Entry names are collected as ZipUtility reports them, and only names that pass
            // UnPic's relative-path check reach this list.
            List<string> files = new List<string>();
            UnPic unZipT = new UnPic();
            unZipT.OnPreUnzipAction = delegate (ZipEntry en)
            {
                files.Add(en.Name);
            };

            unZipT.OnFinishedAction = delegate (bool b)
            {
                if (b && delete)
                {
                    // The archive is deleted only when extraction succeeded and delete is true, so
                    // a failed archive stays on disk.
                    File.Delete(zipPath);
                }
                callBack?.Invoke(b, files);
            };
            // Completion is reported through OnFinishedAction, not a return value, so callers
            // continue inside callBack.
            ZipUtility.UnzipFile(zipPath, localPath, null, unZipT);
        }

        public void SetModelPlatformUrl(ref ModelConfig config, string url)
        {
            // UnityAB keeps its path in androidUrl, while FbxModel, ObjModel and Barrage use
            // modelUrl; any other type leaves config unchanged. GetModelPlatformUrl reads the same
            // fields, so the two switches must stay in step.
            switch (config.modelType)
            {
                case ModelType.FbxModel:
                    config.modelUrl = url;
                    break;
                case ModelType.ObjModel:
                    config.modelUrl = url;
                    break;
                case ModelType.UnityAB:
                    config.androidUrl = url;
                    break;
                case ModelType.Barrage:
                    config.modelUrl = url;
                    break;
            }
        }

        public string GetModelPlatformUrl(ModelConfig config)
        {
            // Any type not listed returns the empty string.
            string url = "";

            switch (config.modelType)
            {
                case ModelType.FbxModel:
                    url = config.modelUrl;
                    break;
                case ModelType.ObjModel:
                    url = config.modelUrl;
                    break;
                case ModelType.UnityAB:
                    url = config.androidUrl;
                    break;
                case ModelType.Barrage:
                    url = config.modelUrl;
                    break;
            }

            return url;
        }




        /// <summary>
        /// 从Server下载zip文件并解压
        /// </summary>
        /// <param name="url"></param>
        /// <param name="localPath"></param>
        /// <param name="callBack"></param>
        public void DownLoadZIPFromServer(string url, string localPath, Action<bool, string, List<string>> callBack, bool deleteZip = true)
        {
            string zipPath = localPath;
            // If the target lacks .zip, the archive is saved beside it with __.zip appended; for
            // example, dir/pack downloads to dir/pack__.zip and extracts into dir/pack.
            if (!zipPath.Contains(".zip"))
            {
                zipPath += "__.zip";
            }
            NetWorkManager.Instance.DownloadFile(url, zipPath, (bool b, string path) =>
            {
                if (b)
                {
                    // The extraction target is localPath, not zipPath, so files land in the folder
                    // named by the caller.
                    UnzipFile(zipPath, localPath, (bool ub, List<string> files) =>
                    {
                        if (ub)
                        {
                            callBack?.Invoke(true, "Success", files);
                        }
                        else
                        {
                            callBack?.Invoke(false, "Unzip Fail!", files);
                        }
                    }, deleteZip);
                }
                else
                {
                    // On download failure the callback gets an empty list rather than null.
                    List<string> files = new List<string>();
                    callBack?.Invoke(false, "DownLoad Fail!", files);
                }
            });
        }

    }
    /// <summary>
    /// Adapts ZipUtility's callback class to assignable delegates; each hook does nothing when its
    /// delegate is unset.
    /// </summary>
    public class UnPic : ZipUtility.UnzipCallback
    {
        public Action<bool> OnFinishedAction;
        public Action<ZipEntry> OnPostUnzipAction;
        public Action<ZipEntry> OnPreUnzipAction;
        public override void OnFinished(bool _result)
        {
            OnFinishedAction?.Invoke(_result);
        }

        public override void OnPostUnzip(ZipEntry _entry)
        {
            OnPostUnzipAction?.Invoke(_entry);
        }

        public override bool OnPreUnzip(ZipEntry _entry)
        {
            // Entries that fail the check are logged and answered with false, and they are not
            // reported to OnPreUnzipAction.
            if (!IsRelativeEntryName(_entry.Name))
            {
                Debug.LogErrorFormat("Skip zip entry = {0}", _entry.Name);
                return false;
            }
            OnPreUnzipAction?.Invoke(_entry);
            return true;
        }

        private static bool IsRelativeEntryName(string name)
        {
            // A name is accepted only when it is relative: not empty, not starting with a slash,
            // not rooted, free of colons and with no .. segment. For example, models/a.fbx passes,
            // while models/../a.fbx and C:/a.fbx are refused.
            if (string.IsNullOrEmpty(name)) return false;
            // Backslashes are turned into slashes first, so a\..\b is split into segments just
            // like a/../b.
            string normalized = name.Replace('\\', '/');
            if (normalized.StartsWith("/") || Path.IsPathRooted(name) || normalized.Contains(":")) return false;
            foreach (var segment in normalized.Split('/'))
            {
                if (segment == "..") return false;
            }
            return true;
        }
    }
    /// <summary>
    /// On Start, this test component fills a sample asset bundle config and places one copy of
    /// testPrefab with a box collider; it also stores layout JSON in PlayerPrefs under a name
    /// chosen by the caller.
    /// </summary>
    public class TestConfigData : common.MonoSingleton<TestConfigData>
    {
        public GameObject testPrefab;
        public ModelConfig modelConfig;
        // Start is called before the first frame update
        void Start()
        {
            modelConfig = new ModelConfig();
            modelConfig.modelId = "测试模型！";
            modelConfig.modelType = ModelType.UnityAB;
            modelConfig.modelUrl = "";

            GameObject go = Instantiate(testPrefab);
            VirtualObjectManger.Instance.AddBoxCollider(go);
        }

        public GameObject LoadTestGameObject()
        {
            return Instantiate(testPrefab);
        }

        public void SaveTestLayout(string name, string studioFileContent)
        {
            // Layouts are stored as raw strings under the given name, and GetTestLayout parses
            // them back as SceneLayoutConfig.
            PlayerPrefs.SetString(name, studioFileContent);
        }

        public SceneLayoutConfig GetTestLayout(string name)
        {
            string content = PlayerPrefs.GetString(name);
            return JsonConvert.DeserializeObject<SceneLayoutConfig>(content);
        }

        // Update is called once per frame
        void Update()
        {

        }
    }
}
