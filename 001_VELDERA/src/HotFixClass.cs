/*
 * Binds a Unity component to a class that runs inside an ILRuntime AppDomain. In Awake it reads
 * the model id, namespace and class name from the HotFixMonoAdapter on the same GameObject. It
 * then fetches the AppDomain that HotFixManager_new registered under that id, creates the
 * interpreted object and hands it gameObject and transform. It then forwards Unity's Awake, Start,
 * Update and OnDestroy to the matching parameterless methods. If the adapter or the AppDomain is
 * missing, Awake returns early, every method field stays null, and the later callbacks do nothing.
 */
using ILRuntime.Runtime.Intepreter;
using System;
using ILRuntime.CLR.TypeSystem;
using ILRuntime.CLR.Method;
using UnityEngine;
using AppDomain = ILRuntime.Runtime.Enviorment.AppDomain;

public class HotFixClass : MonoBehaviour

{
    private AppDomain appdomain = null;
    private IType classType;
    private ILTypeInstance instance;
    private IMethod mAwakeMethod;
    private IMethod mStartMethod;
    private IMethod mUpdateMethod;
    private IMethod mOnDestroyMethod;
    private Collider col;

    public void Awake()
    {
        var hotFix = GetComponent<HotFixMonoAdapter>();
        if(hotFix == null)
        {
            Debug.Log("没有HotFixMonoAdapter 脚本");
            return;
        }



        string modelId = hotFix.modelID;
        string nameSpace = hotFix.nameSpace;
        string className = hotFix.className;
        // Joins namespace and class with a dot only when a namespace is given: "Game" and "Door"
        // give "Game.Door", while an empty namespace gives "Door".
        string bindClass = nameSpace + (string.IsNullOrEmpty(nameSpace) ? "" : ".") + className;

        if (common.MonoSingleton<HotFixManager_new>.Instance.CheckDicAppDomain(modelId))
        {
            appdomain = common.MonoSingleton<HotFixManager_new>.Instance.dic_AppDomain[modelId];
        }
        else
        {
            Debug.Log("dic_AppDomain中没有对应的AppDomain,modelID:" +modelId);
            return;
        }

        // bindClass must name a type already loaded into this AppDomain.
        classType = appdomain.LoadedTypes[bindClass];
        instance = (classType as ILType).Instantiate(true);
        // Must follow Instantiate, because AddClass writes into instance.
        AddClass(bindClass);

        // Each lookup asks for zero parameters and yields null when the class has no such method;
        // the null checks in every callback rely on that.
        mAwakeMethod = classType.GetMethod("Awake", 0, false);
        mUpdateMethod = classType.GetMethod("Update", 0);
        mStartMethod = classType.GetMethod("Start", 0);
        mOnDestroyMethod = classType.GetMethod("OnDestroy", 0);

        if(mAwakeMethod != null)
        {
            // Runs after AddClass, so the interpreted Awake already sees _gameObject and
            // _transform.
            appdomain.Invoke(mAwakeMethod, instance, null);
        }
    }

    private void Start()
    {
        if (mStartMethod != null)
        {
            appdomain.Invoke(mStartMethod, instance, null);
        }
    }

    private void Update()
    {
        if (mUpdateMethod != null)
        {
            appdomain.Invoke(mUpdateMethod, instance, null);
        }
    }

    public void OnDestroy()
    {
        if (mOnDestroyMethod != null)
        {
            appdomain.Invoke(mOnDestroyMethod, instance, null);
        }
    }

    /// <summary>
    /// Resolves the instance type's override of object.ToString. If there is none, or it is
    /// interpreted, it returns instance.ToString(); otherwise it returns the type's full name.
    /// </summary>
    public override string ToString()
    {
        IMethod m = appdomain.ObjectType.GetMethod("ToString", 0);
        m = instance.Type.GetVirtualMethod(m);
        if (m == null || m is ILMethod)
        {
            return instance.ToString();
        }
        else
            return instance.Type.FullName;
    }

    /// <summary>
    /// Fills the public instance fields named _gameObject and _transform through the type's
    /// ReflectionType; the ?. skips any field the class does not declare.
    /// </summary>
    public void AddClass(string bindClass)
    {
        IType t;
        if (appdomain.LoadedTypes.TryGetValue(bindClass, out t))
        {
            Debug.Log("");
            Type realClass = t.ReflectionType;
            var _gameObjectField = realClass.GetField("_gameObject", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance);
            _gameObjectField?.SetValue(instance, gameObject);

            var _transformField = realClass.GetField("_transform", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance);
            _transformField?.SetValue(instance, transform);
        }
    }
}
