// Stand-in for ILRuntime's type system (IType, ILType, CLRType, IMethod, ILMethod, CLRMethod, ILTypeInstance) over System.Reflection.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using ILRuntime.CLR.Method;
using ILRuntime.Reflection;
using ILRuntime.Runtime.Intepreter;
using AppDomain = ILRuntime.Runtime.Enviorment.AppDomain;

namespace ILRuntime.CLR.TypeSystem
{
    /// <summary>
    /// ILRuntime's IType also carries members such as Name, FullName, TypeForCLR, BaseType,
    /// IsValueType, GetMethods and GetField; this one has only ReflectionType and GetMethod, and
    /// FullName and TypeForCLR exist only on ILType and CLRType themselves.
    /// </summary>
    public interface IType
    {
        Type ReflectionType { get; }
        /// <summary>The method declared on this type with that name and parameter count, private ones included, else on its bases.</summary>
        IMethod GetMethod(string name, int paramCount, bool declaredOnly = false);
    }

    static class MethodLookup
    {
        const BindingFlags Declared = BindingFlags.DeclaredOnly | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

        internal static MethodInfo Find(Type type, string name, int paramCount, bool declaredOnly)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                MethodInfo m = t.GetMethods(Declared).FirstOrDefault(x => x.Name == name && x.GetParameters().Length == paramCount);
                if (m != null || declaredOnly) return m;
            }
            return null;
        }
    }

    /// <summary>A type of the hot-fix assembly.</summary>
    public class ILType : IType
    {
        readonly AppDomain domain;
        ILRuntimeType reflectionType;

        internal ILType(Type type, AppDomain domain)
        {
            TypeForCLR = type;
            this.domain = domain;
        }

        internal Type TypeForCLR { get; private set; }
        public string FullName { get { return TypeForCLR.FullName.Replace('+', '/'); } }

        /// <summary>
        /// A view of the type whose fields accept the ILTypeInstance in place of the object, as ILRuntime's does:
        /// GetField("_gameObject", BindingFlags.Public).SetValue(instance, go) reaches the real object.
        /// </summary>
        public Type ReflectionType { get { return reflectionType ?? (reflectionType = new ILRuntimeType(TypeForCLR)); } }

        public IMethod GetMethod(string name, int paramCount, bool declaredOnly = false)
        {
            MethodInfo m = MethodLookup.Find(TypeForCLR, name, paramCount, declaredOnly);
            return m == null ? null : domain.GetMethod(m);
        }

        public IMethod GetVirtualMethod(IMethod method)
        {
            Type[] parameters = method.ReflectionMethodInfo.GetParameters().Select(p => p.ParameterType).ToArray();
            for (Type t = TypeForCLR; domain.IsHotFix(t); t = t.BaseType)
            {
                MethodInfo m = t.GetMethod(method.Name, BindingFlags.DeclaredOnly | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, parameters, null);
                if (m != null) return new ILMethod(m);
            }
            return method;
        }

        /// <summary>Makes an instance, running the parameterless constructor (private too) unless told not to.</summary>
        public ILTypeInstance Instantiate(bool callDefaultConstructor = true)
        {
            object target;
            try
            {
                target = callDefaultConstructor ? Activator.CreateInstance(TypeForCLR, true) : RuntimeHelpers.GetUninitializedObject(TypeForCLR);
            }
            catch (TargetInvocationException ex) when (ex.InnerException != null)
            {
                ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
                throw;
            }
            return new ILTypeInstance(this, target);
        }

        public override string ToString() { return FullName; }
    }

    /// <summary>A type of the host (not the hot-fix assembly).</summary>
    public class CLRType : IType
    {
        internal CLRType(Type type) { TypeForCLR = type; }

        internal Type TypeForCLR { get; private set; }
        public string FullName { get { return TypeForCLR.FullName; } }
        public Type ReflectionType { get { return TypeForCLR; } }

        public IMethod GetMethod(string name, int paramCount, bool declaredOnly = false)
        {
            MethodInfo m = MethodLookup.Find(TypeForCLR, name, paramCount, declaredOnly);
            return m == null ? null : new CLRMethod(m);
        }

        public override string ToString() { return FullName; }
    }
}

namespace ILRuntime.CLR.Method
{
    /// <summary>
    /// ILRuntime's IMethod also has members such as ParameterCount, Parameters, ReturnType,
    /// IsStatic and IsConstructor; this one gives only Name and ReflectionMethodInfo, so callers
    /// read everything else from the MethodInfo.
    /// </summary>
    public interface IMethod
    {
        string Name { get; }
        MethodInfo ReflectionMethodInfo { get; }
    }

    /// <summary>A method declared in the hot-fix assembly.</summary>
    public class ILMethod : IMethod
    {
        internal ILMethod(MethodInfo info) { ReflectionMethodInfo = info; }

        public MethodInfo ReflectionMethodInfo { get; private set; }
        public string Name { get { return ReflectionMethodInfo.Name; } }
        public override string ToString() { return ReflectionMethodInfo.DeclaringType.FullName + "." + Name; }
    }

    /// <summary>A method of a host type.</summary>
    public class CLRMethod : IMethod
    {
        internal CLRMethod(MethodInfo info) { ReflectionMethodInfo = info; }

        public MethodInfo ReflectionMethodInfo { get; private set; }
        public string Name { get { return ReflectionMethodInfo.Name; } }
        public override string ToString() { return ReflectionMethodInfo.DeclaringType.FullName + "." + Name; }
    }
}

namespace ILRuntime.Runtime.Intepreter
{
    /// <summary>An instance of a hot-fix type: here it wraps the real object.</summary>
    public class ILTypeInstance
    {
        internal ILTypeInstance(ILRuntime.CLR.TypeSystem.ILType type, object instance)
        {
            Type = type;
            CLRInstance = instance;
        }

        public ILRuntime.CLR.TypeSystem.ILType Type { get; private set; }
        /// <summary>The real object.</summary>
        public object CLRInstance { get; private set; }

        public override string ToString() { return CLRInstance.ToString(); }
    }
}

namespace ILRuntime.Reflection
{
    /// <summary>
    /// The System.Type ILRuntime hands out for a hot-fix type. Its GetField takes instance fields even when
    /// only Public or NonPublic is asked for, and the fields it returns unwrap an ILTypeInstance.
    /// </summary>
    public class ILRuntimeType : TypeDelegator
    {
        internal ILRuntimeType(Type type) : base(type) { }

        public override FieldInfo GetField(string name, BindingFlags bindingAttr)
        {
            if ((bindingAttr & (BindingFlags.Instance | BindingFlags.Static)) == 0) bindingAttr |= BindingFlags.Instance | BindingFlags.Static;
            FieldInfo field = typeImpl.GetField(name, bindingAttr);
            return field == null ? null : new ILRuntimeFieldInfo(field);
        }
    }

    public class ILRuntimeFieldInfo : FieldInfo
    {
        readonly FieldInfo inner;

        internal ILRuntimeFieldInfo(FieldInfo inner) { this.inner = inner; }

        static object Unwrap(object obj) { return obj is ILTypeInstance il ? il.CLRInstance : obj; }

        public override object GetValue(object obj) { return inner.GetValue(Unwrap(obj)); }
        public override void SetValue(object obj, object value, BindingFlags invokeAttr, Binder binder, CultureInfo culture)
        {
            inner.SetValue(Unwrap(obj), Unwrap(value), invokeAttr, binder, culture);
        }

        public override FieldAttributes Attributes { get { return inner.Attributes; } }
        public override RuntimeFieldHandle FieldHandle { get { return inner.FieldHandle; } }
        public override Type FieldType { get { return inner.FieldType; } }
        public override Type DeclaringType { get { return inner.DeclaringType; } }
        public override string Name { get { return inner.Name; } }
        public override Type ReflectedType { get { return inner.ReflectedType; } }
        public override object[] GetCustomAttributes(bool inherit) { return inner.GetCustomAttributes(inherit); }
        public override object[] GetCustomAttributes(Type attributeType, bool inherit) { return inner.GetCustomAttributes(attributeType, inherit); }
        public override bool IsDefined(Type attributeType, bool inherit) { return inner.IsDefined(attributeType, inherit); }
    }
}
