/*
 * Loads one hot-fix assembly into a single ILRuntime AppDomain, choosing between a downloaded
 * AssetBundle and the copy in StreamingAssets. CheckHotFix reads the cached ModelConfig JSON and
 * then asks HttpManager for the resource model list. GetResourceModelListEvent compares the server
 * entry with the cache and, when they differ, asks the user whether to download. After a download,
 * a copy of the server config, with its URL replaced by the local file path, is saved as the new
 * cache, so the next comparison matches. Every path ends in LoadFromLocal, unless the user
 * declines and the app quits.
 */
using System.Threading;
using System.IO;
using UnityEngine;
using UnityEngine.Events;
using Newtonsoft.Json;
using VELDERA;
using System;
using common;
using DG.Tweening;

public class HotFixManager : MonoSingleton<HotFixManager>
{
    ILRuntime.Runtime.Enviorment.AppDomain Appdomain;
    MemoryStream fs;
    MemoryStream p;
    [SerializeField]
    private ModelConfig hotFixConfig_local;
    /// <summary>
    /// Returns null, after printing a notice, until one of the load methods has created the
    /// AppDomain.
    /// </summary>
    public ILRuntime.Runtime.Enviorment.AppDomain appdomain
    {
        get
        {
            if (Appdomain == null)
            {
                print("Appdomain为空");
            }
            return Appdomain;
        }
    }
    /// <summary>
    /// 热更配置文件
    /// </summary>
    public string path_HotFixConfig
    {
        get
        {
            return Path.Combine(Application.persistentDataPath, "HotFixConfig.json");
        }
    }

    public string path_HotFixName
    {
        get
        {
            // The download destination; after a successful download it also becomes the bundle
            // path that LoadFromLocal opens.
            return Path.Combine(Application.persistentDataPath, "HotFixAB");
        }
    }

    public string path_HotFixStreamingAssets
    {
        get
        {
            return Path.Combine(Application.streamingAssetsPath, "hotfix");
        }
    }

    public override void Init()
    {
        base.Init();
    }

    /// <summary>
    /// ReadAbConfig must run first so that CheckModelPATH in the response callback compares against
    /// the cached config.
    /// </summary>
    public void CheckHotFix()
    {
        ReadAbConfig();
        GetResourceModelList("20213620000082");
    }

    /// <summary>
    /// 通过AB包加载脚本
    /// </summary>
    /// <param name="abPath"></param>
    public void LoadHotFixAssemblyFromAB(string abPath)
    {

        // A null bundle, for example a missing file, falls back to the dll and pdb in
        // StreamingAssets.
        AssetBundle ab = AssetBundle.LoadFromFile(abPath);
        print(ab);
        if (ab == null)
        {
            Debug.Log("热更新ab包加载失败,正在从StreamingAssets文件读取初始脚本文件!");
            LoadHotFixAssembly();
            return;
        }

        // Each load creates a fresh AppDomain that replaces any previous one.
        Appdomain = new ILRuntime.Runtime.Enviorment.AppDomain(0);

        TextAsset dll_asset = ab.LoadAsset<TextAsset>("hotfix_project.dll.bytes");
        byte[] dll = dll_asset.bytes;
        print(dll.Length);
        TextAsset pdb_asset = ab.LoadAsset<TextAsset>("hotfix_project.pdb.bytes");
        byte[] pdb = pdb_asset.bytes;
        // Unload(false) releases the bundle but keeps the loaded TextAssets; their bytes have
        // already been read.
        ab.Unload(false);
        // The streams are held in fields, so they stay referenced alongside Appdomain after this
        // method returns.
        fs = new MemoryStream(dll);
        p = new MemoryStream(pdb);
         
        try
        {
            Appdomain.LoadAssembly(fs, p, new ILRuntime.Mono.Cecil.Pdb.PdbReaderProvider());
        }
        catch
        {
            Debug.LogError("加载热更DLL失败，请确保已经通过VS打开Assets/Samples/ILRuntime/1.6/Demo/HotFix_Project/HotFix_Project.sln编译过热更DLL");
        }
        InitializeILRuntime();
        print("Appdomain2");
    }

    /// <summary>
    /// 加载热更脚本
    /// </summary>
    void LoadHotFixAssembly()
    {
        Appdomain = new ILRuntime.Runtime.Enviorment.AppDomain(0);
        // Blocks the calling thread, polling every 100 ms until the request finishes; an error is
        // only logged, and the bytes are used as they are.
        WWW www = new WWW(Application.streamingAssetsPath + "/HotFix_Project.dll.bytes");
        while (!www.isDone) System.Threading.Thread.Sleep(100);
        if (!string.IsNullOrEmpty(www.error)) UnityEngine.Debug.LogError(www.error);
        byte[] dll = www.bytes;
        www.Dispose();
        print(dll.Length);

        www = new WWW(Application.streamingAssetsPath + "/HotFix_Project.pdb.bytes");
        while (!www.isDone) System.Threading.Thread.Sleep(100);
        if (!string.IsNullOrEmpty(www.error)) UnityEngine.Debug.LogError(www.error);
        byte[] pdb = www.bytes;
        www.Dispose();
        fs = new MemoryStream(dll);
        p = new MemoryStream(pdb);
        try
        {
            Appdomain.LoadAssembly(fs, p, new ILRuntime.Mono.Cecil.Pdb.PdbReaderProvider());
        }
        catch
        {
            Debug.LogError("加载热更DLL失败，请确保已经通过VS打开Assets/Samples/ILRuntime/1.6/Demo/HotFix_Project/HotFix_Project.sln编译过热更DLL");
        }
        InitializeILRuntime();
    }

    /// <summary>
    /// 初始化
    /// </summary>
    void InitializeILRuntime()
    {
        //由于Unity的Profiler接口只允许在主线程使用，为了避免出异常，需要告诉ILRuntime主线程的线程ID才能正确将函数运行耗时报告给Profiler
        Appdomain.UnityMainThreadID = Thread.CurrentThread.ManagedThreadId;

        //这里做一些ILRuntime的注册
        Appdomain.DelegateManager.RegisterDelegateConvertor<UnityAction>((action) =>
        {
            // Lets interpreted code pass a parameterless lambda where a UnityAction is expected,
            // by casting the adapted delegate to Action and calling it.
            return new UnityAction(() =>
            {
                ((System.Action)action)();
            });
        });
    }
    /// <summary>
    /// An empty URL, which occurs with no cache or with a modelType outside the four handled cases,
    /// selects the StreamingAssets assembly.
    /// </summary>
    private void LoadFromLocal()
    {
        if (hotFixConfig_local == null || string.IsNullOrEmpty(GetModelPlatformUrl(hotFixConfig_local)))
        {
            LoadHotFixAssembly();
        }
        else
        {
            LoadHotFixAssemblyFromAB(GetModelPlatformUrl(hotFixConfig_local));
        }
    }
    public void GetResourceModelList(string businessId)
    {
        HttpManager.Instance.GetResourceModelList(businessId, GetResourceModelListEvent);
    }

    /// <summary>
    /// Code "0" means success. Any other code logs the error, clears cookies and falls through to
    /// LoadFromLocal.
    /// </summary>
    public void GetResourceModelListEvent(string code, ResourceModelList resourceModelList)
    {
        if ("0".Equals(code))
        {
            Debug.Log("获取热更新请求成功");
            Debug.Log(resourceModelList.resourceModelList.Count);
            ModelConfig hotFixConfig_server = FindHotFixConfigFromList(resourceModelList);
            if (hotFixConfig_server != null)
            {
                print(JsonConvert.SerializeObject(hotFixConfig_server));
                if (!CheckModelPATH(hotFixConfig_server))
                {
                    TipsPanel_Btn.Instance.CreateTips_TwoBtn("检查有更新,是否下载?", (click) =>
                    {
                        if (click)
                        {
                            // LoadFromLocal runs whether or not the download succeeded. On success
                            // the cache now points at the new file; on failure the old cache or
                            // StreamingAssets is used.
                            LoadABFromServer(hotFixConfig_server, (float f) => print(f), (bool b) =>
                            {
                                LoadFromLocal();
                                TipPanel_Text.Instance.TipCreate_Text_auto(b ? "下载成功" : "下载失败", TipType_text.Tip_Text_Auto1);
                                if (b)
                                {
                                    print( "下载成功,正在从本地读取");
                                }
                                else
                                {
                                    print("下载失败,正在从本地读取");
                                }
                            });
                        }
                        else
                        {
                            print("退出");
                            Application.Quit();
                        }
                    }, TipsPanelType_TwoBtn.TipPanel_TwoBtn1, true);
                    // Returning here skips the LoadFromLocal below, because the dialog's callback
                    // loads or quits instead.
                    return;
                }
                else
                {
                    print("无更新,从沙盒加载");
                }
            }
            else
            {
                print("服务器未发现热更文件,请检查AB热更文件名是否为HotFix ,将从streamingAsset读取热更脚本文件");
            }

        }
        else
        {
            Debug.LogError("获取热更新文件失败 , 报错信息:" + code);
            TORTAVIANetWork.HttpHelper.Instance.clearCookies();
        }
        // Reached when the cache is current, when the server has no hot-fix entry, or when the
        // request failed.
        LoadFromLocal();
    }

    /// <summary>
    /// Returns the first entry matching either the id or the title, or null when none matches.
    /// </summary>
    ModelConfig FindHotFixConfigFromList(ResourceModelList resourceModelList)
    {
        foreach (ModelConfig item in resourceModelList.resourceModelList)
        {
            if (item.modelId == "20213620000404" || item.modelTitle == "HotFix")
            {
                return item;
            }
        }
        return null;
    }

    /// <summary>
    /// A missing or empty file leaves hotFixConfig_local unchanged, so the serialized inspector
    /// value stays in effect. A JSON body that deserializes to null clears it.
    /// </summary>
    public void ReadAbConfig()
    {
        string m_abConfigJson = FileHelper.ReadFile(path_HotFixConfig);
        if (!string.IsNullOrEmpty(m_abConfigJson))
        {
            hotFixConfig_local = JsonConvert.DeserializeObject<ModelConfig>(m_abConfigJson);
            if (hotFixConfig_local == null)
            {
                Debug.Log("热更配置文件损坏,无法反序列化");
            }
        }
        else
        {
            Debug.Log("热更配置文件不存在");
        }
    }

    /// <summary>
    /// True only when a cache exists, its updateTime equals the server's, and the file at the
    /// cached URL still exists. For example, cached "a" against server "b" gives false and triggers
    /// the download prompt.
    /// </summary>
    public bool CheckModelPATH(ModelConfig _modelconfig)
    {
        if (hotFixConfig_local != null)
        {
            if (hotFixConfig_local.updateTime != _modelconfig.updateTime)
            {
                Debug.Log("模型已更新,请重新下载");
                return false;
            }
            else if (!File.Exists(GetModelPlatformUrl(hotFixConfig_local)))
            {
                Debug.Log("本地文件已被清除,请重新下载");
                return false;
            }
            else
                return true;
        }
        else
        {
            return false;

        }
    }

    /// <summary>
    /// 从服务器下载文件,并保存模型配置
    /// </summary>
    /// <param name="config"></param>
    public void LoadABFromServer(ModelConfig config, Action<float> progressTest, Action<bool> downloadSuccess = null)
    {
        // Saves the file at the config's URL to path_HotFixName. "200" and "304" count as success
        // and rewrite the cache; any other code reports false.
        DownLoad_progress download_Progress = new DownLoad_progress();
        download_Progress.DownloadFile_Progress(GetModelPlatformUrl(config), path_HotFixName,
            (progress) =>
            {
                progressTest(progress);
            },
            (code) =>
            {
                if ("200".Equals(code) || "304".Equals(code))
                {
                    UnpdateModleCache(config, path_HotFixName);
                    if (downloadSuccess != null)
                        downloadSuccess(true);
                }
                else
                {
                    Debug.Log("下载失败:" + code);
                    if (downloadSuccess != null)
                        downloadSuccess(false);
                }
            }
        );
    }

    /// <summary>
    /// 创建对象并写入Json文件
    /// </summary>
    private void UnpdateModleCache(ModelConfig config, string localPath)
    {

        Debug.Log("文件下载完成,正在检验文件,并保存模型配置");
        // Copies the config first, so the server config keeps its remote URL while the cached copy
        // gets the local path.
        ModelConfig tempConfig = MonoSingleton<Utils>.Instance.DeepCopy<ModelConfig>(config);
        SetModelPlatformUrl(ref tempConfig, localPath);

        UnpdateLocalCache(tempConfig);
        Debug.Log("保存模型配置成功");
    }

    private void UnpdateLocalCache(ModelConfig config)
    {
        hotFixConfig_local = config;

        string json = JsonConvert.SerializeObject(hotFixConfig_local);
        FileHelper.WriteFile(path_HotFixConfig, json, false);
        Debug.Log("文件已保存到本地");
    }

    /// <summary>
    /// Must mirror GetModelPlatformUrl: UnityAB stores into androidUrl, while Fbx, Obj and Barrage
    /// store into modelUrl. Other types are left unchanged, so their local path is never recorded.
    /// </summary>
    public void SetModelPlatformUrl(ref ModelConfig config, string url)
    {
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
            default:
                break;
        }
    }
    /// <summary>
    /// Returns "" for types outside the four cases, which LoadFromLocal treats as having no cached
    /// bundle.
    /// </summary>
    public string GetModelPlatformUrl(ModelConfig config)
    {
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
            default:
                break;
        }
        return url;
    }
}
