/*
 * Tracks model bundles and the objects placed from them. cacheModels is persisted as abconfig.json
 * under persistentDataPath and maps each modelId to a config whose platform url field points at
 * the downloaded local file. loadedModels holds the loaded prefabs, and _list_ArrangeObjects holds
 * every placed instance. A load goes through LoadABFromLocal, which uses CheckModelPATH and the
 * AssetBundleLoad coroutine; when that reports false, the caller runs LoadABFromServer, whose
 * success updates cacheModels before calling back, after which LoadABFromLocal can run again.
 * Placed instances come from GameObjectPool and are registered through AddVirtualObject;
 * SaveSceneLayoutConfig turns their transforms into JSON and uploads it through HttpManager. Init
 * must run first because it creates the collections.
 */
using UnityEngine;
using common;
using System.Collections.Generic;
using System.Collections;
using TriLibCore;
using VELDERA;
using Newtonsoft.Json;
using UnityEngine.UI;
using System.IO;
using System;

/// <summary>
/// Pairs a placed instance with its model config and an ID that is unique within this session.
/// </summary>
public class ArrangeObject {
    public string ID;

    public GameObject gameObject;

    public ModelConfig config;


}

public class ArrangeObjectManager : MonoSingleton<ArrangeObjectManager> {
    /// <summary>
    /// 记录从服务器返回的模型数据 包括imageTarget
    /// </summary>
    public Dictionary<string, ModelConfig> cacheModels;
    /// <summary>
    /// Keyed by modelId, it holds the prefab loaded from the bundle rather than a scene instance;
    /// ABLoad_Recognition and the pool read it.
    /// </summary>
    public Dictionary<string, GameObject> loadedModels;
    /// <summary>
    /// A modelId stays here only while its download runs: LoadABFromServer adds it and removes it
    /// in the completion callback.
    /// </summary>
    public Dictionary<string, DownLoad_progress> downloadCache;
    private int _modelIndex;
    int modelIndex {
        // Post-increment means the first read returns 0 and each read advances the counter.
        // Instances of model "chair" therefore get IDs chair_0, chair_1 and so on, with one
        // counter shared by all models.
        get { return _modelIndex++; }
    }
    public Dictionary<string, delegateDownloadEvent> Dic_DownloadEvent;
    public delegate void delegateDownloadEvent(ModelConfig modelConfig, SceneLayoutConfig sceneLayoutConfig);

    public Dictionary<string, delegateABloadEvent> Dic_ABloadEvent;
    public delegate void delegateABloadEvent(ModelConfig modelConfig, SceneLayoutConfig sceneLayoutConfig);
    /// <summary>
    /// abconfig.json文件的储存路径
    /// </summary>
    public string path_Abconfig {
        get {
            return Path.Combine(Application.persistentDataPath, "abconfig.json");
        }
    }
    public string path_Ab {
        get {
            return Path.Combine(Application.persistentDataPath, "AB_");
        }
    }

    public List<ArrangeObject> _list_ArrangeObjects;
    public override void Init() {
        base.Init();
        _list_ArrangeObjects = new List<ArrangeObject>();
        loadedModels = new Dictionary<string, GameObject>();
        downloadCache = new Dictionary<string, DownLoad_progress>();
        Dic_DownloadEvent = new Dictionary<string, delegateDownloadEvent>();
        Dic_ABloadEvent = new Dictionary<string, delegateABloadEvent>();
        // Reading the file here means cacheModels is never null once Init has run.
        ReadAbConfig();
    }
    public void ReadAbConfig() {

        var LocalConfig = FileHelper.ReadFile(path_Abconfig);
        if (!string.IsNullOrEmpty(LocalConfig)) {
            // A file whose JSON deserializes to null still leaves an empty dictionary, because of
            // the check below.
            cacheModels = JsonConvert.DeserializeObject<Dictionary<string, ModelConfig>>(LocalConfig);
            if (cacheModels == null) {
                cacheModels = new Dictionary<string, ModelConfig>();
            }
        } else {
            Debug.Log("模型本地配置文件为空,或者不存在");
            cacheModels = new Dictionary<string, ModelConfig>();
        }
    }
    public void AddVirtualObject(ModelConfig config, GameObject go) {
        ArrangeObject arrangeObject = new ArrangeObject();
        arrangeObject.ID = config.modelId + "_" + modelIndex;
        arrangeObject.gameObject = go;
        arrangeObject.config = config;
        _list_ArrangeObjects.Add(arrangeObject);
    }
    public void DeleteVirtualObject(GameObject gameObject) {
        // Searches from the end and stops at the first match; an object not in the list is neither
        // removed nor returned to the pool.
        for (int i = _list_ArrangeObjects.Count - 1; i >= 0; i--) {
            GameObject go = _list_ArrangeObjects[i].gameObject;
            if (go == gameObject) {
                Debug.Log("当前物体在列表中");
                _list_ArrangeObjects.RemoveAt(i);
                MonoSingleton<GameObjectPool>.Instance.CollectObject(gameObject);
                break;
            }
        }
    }
    /// <summary>
    /// By default this also deactivates the recognition Root, and passing false keeps it visible.
    /// Every listed non-null object goes back to the pool, and the list is then emptied.
    /// </summary>
    public void DeleteAllArangeObject(bool RootGoHide = true) {
        if(RootGoHide)
        MonoSingleton<RecognitionManager>.Instance.Root.gameObject.SetActive(false);
        for (int i = _list_ArrangeObjects.Count - 1; i >= 0; i--) {
            GameObject go = _list_ArrangeObjects[i].gameObject;
            if (go != null)
                MonoSingleton<GameObjectPool>.Instance.CollectObject(go);
        }
        _list_ArrangeObjects.Clear();
    }
    public bool CheckObjectFromlist(GameObject gameObject) {
        for (int i = _list_ArrangeObjects.Count - 1; i >= 0; i--) {

            GameObject go = _list_ArrangeObjects[i].gameObject;
            if (go == gameObject) {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// 保存场景信息
    /// </summary>
    public void SaveVirtualObject() {
        // With nothing placed, only a tip is shown and no upload is attempted.
        if (_list_ArrangeObjects.Count == 0) {
            MonoSingleton<TipsPanel_Btn>.Instance.CreateTip_OneBtn("未检测到可保存的物体", TipsPanelType_OneBtn.TipPanel_OneBtn1, true);
            return;
        }
        MonoSingleton<TipsPanel_Btn>.Instance.CreateTips_TwoBtn_input("是否保存", (string content) => {
            // The text entered in the dialog becomes the studio file name, while activityId and
            // mapId come from CacheManager.
            SaveSceneLayoutConfig(MonoSingleton<CacheManager>.Instance.activityId, MonoSingleton<CacheManager>.Instance.mapId,  content, (bool callback) => {
                if (callback) {
                    MonoSingleton<TipPanel_Text>.Instance.TipCreate_Text_auto("上传成功", TipType_text.Tip_Text_Auto1);
                }

            });
        }, TipsPanelType_TwoBtn_Input.TipPanel_TwoBtn_Input1, true);
    }
    /// <summary>
    ///保存当前场景布局设置并上传至后台
    /// </summary>
    public void SaveSceneLayoutConfig(string activityId,string mapId,string name, Action<bool> callBack) {
        SceneLayoutConfig sceneLayoutConfig = new SceneLayoutConfig();
        sceneLayoutConfig.list = new List<LayoutConfig>();
        for (int i = 0; i < _list_ArrangeObjects.Count; i++) {
            print(_list_ArrangeObjects.Count);
            LayoutConfig layoutConfig = new LayoutConfig();
            layoutConfig.config = _list_ArrangeObjects[i].config;
            layoutConfig.id = _list_ArrangeObjects[i].ID;
            // Local transform values are stored so that ABLoad_Recognition can restore them as
            // local values when it rebuilds the layout.
            layoutConfig.position = Utils.Instance.ChangeToMVector3(_list_ArrangeObjects[i].gameObject.transform.localPosition);
            layoutConfig.rotation = Utils.Instance.ChangeToMQuaternion(_list_ArrangeObjects[i].gameObject.transform.localRotation);
            layoutConfig.scale = Utils.Instance.ChangeToMVector3(_list_ArrangeObjects[i].gameObject.transform.localScale);
            sceneLayoutConfig.list.Add(layoutConfig);
        }

        string sceneConfigJson = JsonConvert.SerializeObject(sceneLayoutConfig);
        print(sceneConfigJson);

        UploadStudioModelParams uploadStudioModelParams = new UploadStudioModelParams();
        uploadStudioModelParams.activityId = activityId;
        uploadStudioModelParams.mapId = mapId;
        uploadStudioModelParams.studioFileName = name;
        uploadStudioModelParams.studioFileContent = sceneConfigJson;

        // The layout JSON travels as a string field inside the request, so it is serialized twice.
        string uploadMethodData = JsonConvert.SerializeObject(uploadStudioModelParams);

        //上传至后台
        MonoSingleton<HttpManager>.Instance.UploadStudioModel(uploadMethodData, code => {
            print(code);
            // A result code of "0" shows the success tip; any other string shows the failure tip.
            if(code.Equals("0"))
            MonoSingleton<TipPanel_Text>.Instance.TipCreate_Text_auto("上传成功", TipType_text.Tip_Text_Auto1);
            else
                MonoSingleton<TipPanel_Text>.Instance.TipCreate_Text_auto("上传失败!请重试", TipType_text.Tip_Text_Auto1);
        });
    }
    /// <summary>
    /// 用ID标识模型,config中的模型类型 AB包性质
    /// 本地存儲相同对象需同時做校驗:ID  AB包下载地址  下載后的本地地址
    /// </summary>
    /// <param name="config"></param>
    /// <returns></returns>
    public bool CheckModelPATH(ModelConfig config) {

        // Checks run in order: the model must be cached, its updateTime must equal the incoming
        // one, and the cached local file must exist. Only UnityAB then returns true. FbxModel and
        // ObjModel log an error, and those types, every other type and any uncached model all
        // return false.
        if (cacheModels.TryGetValue(config.modelId, out ModelConfig result)) {
            Debug.Log("开始校验本地文件 ");
            if (config.updateTime != result.updateTime) {
                Debug.Log("模型已更新,请重新下载");
                return false;
            }
            if (!File.Exists(GetModelPlatformUrl(result))) {
                Debug.Log("本地文件已被清除,请重新下载");
                return false;
            }

            if (config.modelType == ModelType.UnityAB) {
                Debug.Log("开始校验2:模型类型");
                if (File.Exists(GetModelPlatformUrl(result))) {
                    return true;
                }
            } else if (config.modelType == ModelType.FbxModel || config.modelType == ModelType.ObjModel) {
                if (File.Exists(GetModelPlatformUrl(result))) {
                    Debug.LogError("暂时无法加载fbx");
                }
            }
            }
        return false;
    }

    /// <summary>
    /// 先判断开是否缓存过,缓存过判断本地校验(根据文件是否存在) 存储的config文件,
    /// 校验失败则返回false
    /// </summary>
    /// <param name="config"></param>
    /// <param name="loadABstart"></param>
    /// <param name="loadABSuccess"></param>
    public void LoadABFromLocal(ModelConfig config, Action loadABstart = null, Action<bool> loadABSuccess = null) {
        //如果资源已经在内存中缓存过了，那么调用此方法就直接重新实例化物体，或者攫取缓存的引用
        if (loadedModels.ContainsKey(config.modelId) && loadedModels[config.modelId] != null) {
            // A prefab already in loadedModels reports true at once, without touching the disk.
            loadABSuccess?.Invoke(true);
        } else {
            //检验文件
            if (!CheckModelPATH(config)) {
                Debug.Log("路经检验失败,需重新下载");
                loadABSuccess?.Invoke(false);
                return;
            }
            else {
                //检查文件
                //从本地读取资源
                if (cacheModels.TryGetValue(config.modelId, out ModelConfig result))
                    IEnumeratorHelper.StartThrowingCoroutine(this, AssetBundleLoad(GetModelPlatformUrl(result), config, loadABstart, loadABSuccess), (exception) => {
                        // Any exception thrown by the coroutine becomes a false callback; the
                        // coroutine was given the cached config's url, which holds the local file
                        // path.
                        if (exception != null) {
                            print(exception);
                            print("模型AB包解压错误,重试或检查格式");
                            loadABSuccess?.Invoke(false);
                        }
                    });
            }
        }
    }
    /// <summary>
    /// 开始加载前应清空缓存的模型数据库
    /// 下载完成也应该刷新缓存数据库 
    /// 这个方法应该规范调用流程
    /// 调用此方法内部进行缓存之前，应无缓存，要么不存在，要么进度未完成
    /// 确保下载成功返回应该有文件，因为下载完成前都应该判定未true
    /// </summary>
    /// <param name="config"></param>
    /// <param name="progressTest"></param>
    /// <param name="downloadSuccess"></param>
    public void LoadABFromServer(ModelConfig config, Action<float> progressTest, Action<bool> downloadSuccess = null) {
        DownLoad_progress _DownLoad_progress = new DownLoad_progress();

        // Dictionary.Add throws if the same modelId is still registered by a download in progress.
        downloadCache.Add(config.modelId, _DownLoad_progress);

        // The source is the incoming config's url, which is the server address; the target is
        // path_Ab followed by modelId, for example AB_chair in persistentDataPath.
        _DownLoad_progress.DownloadFile_Progress(

           GetModelPlatformUrl(config),
          
            path_Ab + config.modelId,

            delegate (float progress) {
                progressTest(progress);
            },

            delegate (string code) {

                if (downloadCache.ContainsKey(config.modelId)) {
                    downloadCache[config.modelId] = null;
                    downloadCache.Remove(config.modelId);
                }
                // Both 200 and 304 count as success, and only then is the cache entry pointed at
                // the downloaded file and persisted, before downloadSuccess is called.
                if ("200".Equals(code) || "304".Equals(code)) {
                    MonoSingleton<TipPanel_Text>.Instance.TipCreate_Text_auto("下载完成,正在进行文件检验...", TipType_text.Tip_Text_Auto1);
                    UnpdateModleCache(config, path_Ab + config.modelId);
                    downloadSuccess?.Invoke(true);
                }
                else {
                    Debug.Log("下载失败:" + code);
                    downloadSuccess?.Invoke(false);
                }
            }
            );
    }
    /// <summary>
    /// 协程加载AB包
    /// 加载同一个AB包时判重
    /// </summary>
    /// <param name="localABPath"></param>
    /// <param name="loadStart"></param>
    /// <param name="loadCallback"></param>
    /// <returns></returns>
    IEnumerator AssetBundleLoad(string localABPath, ModelConfig config, Action loadStart, Action<bool> loadCallback) {
        loadStart?.Invoke();
        // A null bundle below means the file at the local path could not be opened as an
        // AssetBundle.
        var bundleLoadRequest = AssetBundle.LoadFromFileAsync(localABPath);
        yield return bundleLoadRequest;
        var myLoadedAssetBundle = bundleLoadRequest.assetBundle;
        if (myLoadedAssetBundle == null) {
            loadCallback?.Invoke(false);
            yield break;
        }

        string[] names = myLoadedAssetBundle.GetAllAssetNames();
        if (names.Length > 0) {
            // The first asset name containing .prefab is taken as the model.
            string goName = names.Find(a => a.Contains(".prefab"));
            Debug.Log(goName);
            AssetBundleRequest assetLoadRequest = myLoadedAssetBundle.LoadAssetAsync<GameObject>(goName);
            yield return assetLoadRequest;
            GameObject prefab = assetLoadRequest.asset as GameObject;
            // Prefabs with a HotFixMonoAdapter get the modelId, have their dll and pdb loaded
            // through HotFixManager_new, and receive a HotFixClass component on the prefab itself,
            // so later instances carry it.
            if (prefab.TryGetComponent<HotFixMonoAdapter>(out HotFixMonoAdapter adapter)) {
                adapter.modelID = config.modelId;
                LoadHotfix(config, myLoadedAssetBundle, names);
                prefab.AddComponent<HotFixClass>();//加载热更类 
            }
            //加载物体和getter中不同，Getter中使用ID标识模型为模型自带，此方法中设置和缓存Object并使用config中的ID标识
            if (loadedModels.ContainsKey(config.modelId)) {
                loadedModels[config.modelId] = prefab;
            }
            else {
                loadedModels.Add(config.modelId, prefab);
            }
            loadCallback?.Invoke(true);

        }
        // Unload(false) frees the bundle but keeps the loaded prefab usable, which is why
        // loadedModels can be reused without reading the file again.
        myLoadedAssetBundle.Unload(false);
    }
    /// <summary>
    /// 加载dll和pdb到AppDomain
    /// </summary>
    /// <param name="config"></param>
    /// <param name="assetBundle"></param>
    /// <param name="names"></param>
    void LoadHotfix(ModelConfig config, AssetBundle assetBundle, string[] names) {
        string strDllName = "";
        string strPdbName = "";

        // Names are matched by substring, and when several match, the last one found is kept.
        foreach (var name in names) {
            if (name.Contains("dll.bytes")) {
                strDllName = name;
                continue;
            }
            if (name.Contains("pdb.bytes")) {
                strPdbName = name;
            }
        }

        if (string.IsNullOrEmpty(strDllName)) {
            Debug.Log(config.modelTitle + ":ab包中没有热更文件 (没有包含dll.bytes的文件)  (或许此ab包不需要热更脚本)");
            return;
        }

        TextAsset dll = assetBundle.LoadAsset<TextAsset>(strDllName);
        byte[] dllFile = dll.bytes;
        // The pdb is optional and is passed as null when absent; without a dll the method has
        // already returned.
        byte[] pdbFile = null;
        if (!string.IsNullOrEmpty(strPdbName)) {
            TextAsset pdb = assetBundle.LoadAsset<TextAsset>(strPdbName);
            pdbFile = pdb.bytes;
        }
        MonoSingleton<HotFixManager_new>.Instance.AddAppDomain(config, dllFile, pdbFile);
    }
    /// <summary>
    /// 用资源池实例化
    /// </summary>
    /// <param name="config"></param>
    public void CreateObject(ModelConfig config) {
        // Spawns one unit ahead of the AR camera along its forward direction; loadedModels must
        // already hold the prefab, or the lookup throws.
        Vector3 CreateObjectPos = MonoSingleton<GameManagerRebuild>.Instance.ARCamera.transform.position + MonoSingleton<GameManagerRebuild>.Instance.ARCamera.transform.forward;

        GameObject go = MonoSingleton<GameObjectPool>.Instance.CreateObject(config.modelId,
            loadedModels[config.modelId].gameObject, MonoSingleton<RecognitionManager>.Instance.Root,
            CreateObjectPos, Quaternion.identity);

        if (go == null)
            Debug.Log("模型实例化失败!!!!!!!!!!!!!!!");
        else
            AddVirtualObject(config, go);
    }

    void UnpdateModleCache(ModelConfig config, string localPath) {
        Debug.Log("文件下载完成,正在检验文件,并保存模型配置");
        // The local path is set on the value DeepCopy returns, and that value is what gets cached
        // and written to abconfig.json.
        var TempConfig = Utils.Instance.DeepCopy(config);
        SetModelPlatformUrl(ref TempConfig, localPath);
        UnpdateLocalCache(TempConfig);
        Debug.Log("保存模型配置成功");
    }
    void UnpdateLocalCache(ModelConfig config) {
        if (cacheModels.ContainsKey(config.modelId)) {
            cacheModels[config.modelId] = config;
        }
        else {
            cacheModels.Add(config.modelId, config);
        }
        // The whole dictionary is serialized on each update, not just the changed entry.
        string configJson = JsonConvert.SerializeObject(cacheModels);
        FileHelper.WriteFile(path_Abconfig, configJson, false);
        Debug.Log("文件已保存到本地");
    }
    /// <summary>
    /// 辅助字段,用于区分平台上不同类型模型的url
    /// ios android win 下的ab路径
    /// </summary>
    /// <param name="config"></param>
    /// <param name="url"></param>
    public void SetModelPlatformUrl(ref ModelConfig config, string url) {
        // UnityAB keeps its path in androidUrl on every platform, while the other listed types use
        // modelUrl. GetModelPlatformUrl reads the same fields, so the two methods must change
        // together; unlisted types are left unchanged.
        switch (config.modelType) {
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
    public string GetModelPlatformUrl(ModelConfig config) {
        // Unlisted model types return the empty string.
        string url="";
        switch (config.modelType) {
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
}
