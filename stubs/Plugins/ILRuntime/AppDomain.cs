// Stand-in for ILRuntime's AppDomain: loads the hot-fix DLL as a real .NET assembly and runs it through System.Reflection.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.Loader;
using ILRuntime.CLR.Method;
using ILRuntime.CLR.TypeSystem;
using ILRuntime.Mono.Cecil.Cil;
using ILRuntime.Runtime.Intepreter;

namespace ILRuntime.Runtime.Enviorment
{
    public class AppDomain
    {
        readonly HotFixLoadContext context = new HotFixLoadContext();
        readonly List<Assembly> assemblies = new List<Assembly>();

        /// <summary>The flags choose ILRuntime's interpreter mode; there is no interpreter here.</summary>
        public AppDomain(int flags = 0)
        {
            DelegateManager = new DelegateManager();
            ObjectType = new CLRType(typeof(object));
        }

        /// <summary>Every type of the loaded assemblies by full name (nested types written Outer/Inner).</summary>
        public Dictionary<string, IType> LoadedTypes { get; } = new Dictionary<string, IType>();
        public DelegateManager DelegateManager { get; private set; }
        public IType ObjectType { get; private set; }
        /// <summary>ILRuntime reports timings to Unity's profiler from this thread only; kept for reading back.</summary>
        public int UnityMainThreadID { get; set; }

        /// <summary>
        /// Loads the assembly (and its portable PDB when given) into this domain's own load context; its
        /// references resolve to the assemblies already loaded in the process, so Unity types are shared.
        /// </summary>
        public void LoadAssembly(Stream stream, Stream symbol, ISymbolReaderProvider symbolReader)
        {
            Assembly assembly;
            if (symbol == null)
            {
                assembly = context.LoadFromStream(stream);
            }
            else
            {
                long start = stream.Position;
                try
                {
                    assembly = context.LoadFromStream(stream, symbol);
                }
                catch (BadImageFormatException)
                {
                    // Not a portable PDB: load without symbols.
                    stream.Position = start;
                    assembly = context.LoadFromStream(stream);
                }
            }
            assemblies.Add(assembly);
            Type[] types;
            try
            {
                types = assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException ex)
            {
                // ILRuntime resolves types lazily; keep the types that load and report the others.
                foreach (Exception e in ex.LoaderExceptions.Where(e => e != null).Distinct()) UnityEngine.Debug.LogWarning("[ILRuntime] " + e.Message);
                types = ex.Types.Where(t => t != null).ToArray();
            }
            foreach (Type t in types)
            {
                LoadedTypes[t.FullName.Replace('+', '/')] = new ILType(t, this);
            }
        }

        internal bool IsHotFix(Type t) { return t != null && assemblies.Contains(t.Assembly); }

        internal IMethod GetMethod(MethodInfo info)
        {
            return IsHotFix(info.DeclaringType) ? (IMethod)new ILMethod(info) : new CLRMethod(info);
        }

        /// <summary>Calls the method on the instance (an ILTypeInstance or a plain object; null for static methods).</summary>
        public object Invoke(IMethod m, object instance, params object[] p)
        {
            object target = instance is ILTypeInstance il ? il.CLRInstance : instance;
            try
            {
                return m.ReflectionMethodInfo.Invoke(target, p);
            }
            catch (TargetInvocationException ex) when (ex.InnerException != null)
            {
                ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
                throw;
            }
        }

        /// <summary>Resolves the DLL's references to the assemblies already loaded, by simple name.</summary>
        sealed class HotFixLoadContext : AssemblyLoadContext
        {
            protected override Assembly Load(AssemblyName name)
            {
                return System.AppDomain.CurrentDomain.GetAssemblies()
                    .Where(a => !(AssemblyLoadContext.GetLoadContext(a) is HotFixLoadContext))
                    .FirstOrDefault(a => string.Equals(a.GetName().Name, name.Name, StringComparison.OrdinalIgnoreCase));
            }
        }
    }

    public class DelegateManager
    {
        readonly Dictionary<Type, Func<Delegate, Delegate>> convertors = new Dictionary<Type, Func<Delegate, Delegate>>();

        internal DelegateManager() { }

        /// <summary>
        /// ILRuntime needs these to turn interpreted lambdas into CLR delegate types. Here the hot-fix code
        /// makes real delegates itself, so the convertor is only recorded.
        /// </summary>
        public void RegisterDelegateConvertor<T>(Func<Delegate, Delegate> action)
        {
            convertors[typeof(T)] = action;
        }
    }
}

namespace ILRuntime.Runtime.Generated
{
    /// <summary>ILRuntime's generated CLR bindings; with reflection there is nothing to bind.</summary>
    public static class CLRBindings
    {
        public static void Initialize(ILRuntime.Runtime.Enviorment.AppDomain app) { }
    }
}

namespace ILRuntime.Mono.Cecil.Cil
{
    public interface ISymbolReaderProvider { }
}

namespace ILRuntime.Mono.Cecil.Pdb
{
    /// <summary>Marks that the symbols are a PDB; the runtime reads portable PDBs itself.</summary>
    public sealed class PdbReaderProvider : ILRuntime.Mono.Cecil.Cil.ISymbolReaderProvider { }
}
