/*
 * Loads a hot-update assembly into an ILRuntime AppDomain when the singleton initializes. Load
 * reads the hotfix AssetBundle from StreamingAssets, takes the DLL and PDB text assets, and
 * unloads the bundle while keeping those assets. It then feeds both byte arrays to LoadAssembly
 * with a PDB reader, and InitializeILRuntime registers the main thread, the generated CLR bindings
 * and a UnityAction delegate converter.
 */
using UnityEngine;
using System.IO;
using ILRuntime.Runtime.Enviorment;
using ILRuntime.Mono.Cecil.Pdb;
using ILRuntime.Runtime.Generated;
using common;
public class HotFixMgr : MonoSingleton<HotFixMgr>
{
    public AppDomain appdomain;

    /// <summary>
    /// 热更DLL内容
    /// </summary>
    System.IO.MemoryStream fs;

    /// <summary>
    /// 热更PDB内容
    /// </summary>
    System.IO.MemoryStream p;

    public override void Init()
    {
        base.Init();
        Load();
    }

    void Start()
    {
    }

    unsafe void Load()
    {
        //创建ILRuntime实例
        appdomain = new AppDomain(0);

        //本地读取需要放在StreamingAssets文件夹下
        AssetBundle ab = AssetBundle.LoadFromFile(Path.Combine(Application.streamingAssetsPath, "hotfix"));
        // A missing bundle returns early, leaving appdomain created but with no assembly loaded
        // and no bindings registered.
        if (ab == null)
        {
            Debug.Log("Failed to load AssetBundle!");
            return;
        }

        TextAsset dll = ab.LoadAsset<TextAsset>("hotfix_project.dll");
        byte[] dllBytes = dll.bytes;
        print(dllBytes.Length);
        TextAsset pdb = ab.LoadAsset<TextAsset>("hotfix_project.pdb");
        byte[] pdbBytes = pdb.bytes;
        ab.Unload(false);

        fs = new System.IO.MemoryStream(dllBytes);
        p = new System.IO.MemoryStream(pdbBytes);
        // A failed load is only logged; initialization still runs on the same appdomain.
        try
        {
            appdomain.LoadAssembly(fs, p, new PdbReaderProvider());
        }
        catch
        {
            Debug.LogError("加载热更DLL失败，请确保已经通过VS打开Assets/Samples/ILRuntime/1.6/Demo/HotFix_Project/HotFix_Project.sln编译过热更DLL");
        }
        InitializeILRuntime();
    }

    /// <summary>
    /// Must run on Unity's main thread, because the current thread's id is registered as the main
    /// thread id.
    /// </summary>
    void InitializeILRuntime()
    {
        //这里做一些ILRuntime的注册
        appdomain.UnityMainThreadID = System.Threading.Thread.CurrentThread.ManagedThreadId;

        CLRBindings.Initialize(appdomain);

        // Lets hot-fix delegates be used where a UnityAction is required, by wrapping them in one
        // that invokes them as a System.Action.
        appdomain.DelegateManager.RegisterDelegateConvertor<UnityEngine.Events.UnityAction>((action) =>
        {
            return new UnityEngine.Events.UnityAction(() =>
            {
                ((System.Action)action)();
            });
        });
    }
}
