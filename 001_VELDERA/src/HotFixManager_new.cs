/*
 * Keeps one ILRuntime AppDomain per model id, each built from dll and optional pdb bytes, for
 * HotFixClass to look up by model id. Init creates the dictionary, so it must run before any
 * lookup or add.
 */
using common;
using ILRuntime.Mono.Cecil.Cil;
using ILRuntime.Runtime.Enviorment;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using UnityEngine;
using UnityEngine.Events;
using VELDERA;
using AppDomain = ILRuntime.Runtime.Enviorment.AppDomain;

public class HotFixManager_new : MonoSingleton<HotFixManager_new>
{

    public Dictionary<string, AppDomain> dic_AppDomain;

    public override void Init()
    {
        base.Init();
        dic_AppDomain = new Dictionary<string, AppDomain>();

    }

    /// <summary>
    /// False both when the id is absent and when its stored value is null.
    /// </summary>
    public bool CheckDicAppDomain(string modelId)
    {
        if ((!dic_AppDomain.ContainsKey(modelId)) || (dic_AppDomain[modelId] == null))
            return false;
        else
            return true;
    }

    /// <summary>
    /// Ignores a model id that is already registered and an empty dll. It adds to the dictionary
    /// only after the assembly loads and the AppDomain is initialized, so a failed load leaves no
    /// entry.
    /// </summary>
    public void AddAppDomain(ModelConfig config,byte[] dll, byte[] pdb)
    {

        if (CheckDicAppDomain(config.modelId))
        {
            Debug.Log("字典中已经有 " + "modelId 对应的AppDomain");
            return;
        }

        if (dll.Length == 0)
        {
            Debug.Log("dll长度为零,无法生成AppDomain");
            return;
        }

        AppDomain appdomain = new ILRuntime.Runtime.Enviorment.AppDomain(0);

        MemoryStream fs = new MemoryStream(dll);
        // A missing or empty pdb passes a null symbol stream, so loading proceeds without debug
        // symbols.
        MemoryStream p = pdb == null || pdb.Length == 0 ? null : new MemoryStream(pdb); 

        try
        {
            appdomain.LoadAssembly(fs, p, new ILRuntime.Mono.Cecil.Pdb.PdbReaderProvider());
        }
        catch
        {
            Debug.LogError("加载热更DLL失败，请确保已经通过VS打开Assets/Samples/ILRuntime/1.6/Demo/HotFix_Project/HotFix_Project.sln编译过热更DLL");
            return;
        }
        InitializeILRuntime(appdomain);

        dic_AppDomain.Add(config.modelId, appdomain);
        Debug.Log(config.modelTitle + "对应的AppDomain" + " 已成功添加到字典");
    }

    void InitializeILRuntime(AppDomain appdomain)
    {
        //由于Unity的Profiler接口只允许在主线程使用，为了避免出异常，需要告诉ILRuntime主线程的线程ID才能正确将函数运行耗时报告给Profiler
        appdomain.UnityMainThreadID = Thread.CurrentThread.ManagedThreadId;

        //这里做一些ILRuntime的注册
        appdomain.DelegateManager.RegisterDelegateConvertor<UnityAction>((action) =>
        {
            return new UnityAction(() =>
            {
                ((System.Action)action)();
            });
        });
    }
}
