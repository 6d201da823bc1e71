// Stand-in for Unity's UnityEditor inspector types: an inspector draws the target's fields as GUI labels; the Player opens it (there is no editor window).
using System;
using System.Collections;
using System.Linq;
using System.Reflection;

namespace UnityEditor
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public sealed class CustomEditor : Attribute
    {
        public CustomEditor(Type inspectedType) { this.inspectedType = inspectedType; }
        public Type inspectedType { get; }
    }

    public class Editor : UnityEngine.ScriptableObject
    {
        public UnityEngine.Object target { get; set; }

        public virtual void OnInspectorGUI() { DrawDefaultInspector(); }

        /// <summary>Draws the target's own serialized fields (not the engine's) as labels, "name: value".</summary>
        public bool DrawDefaultInspector()
        {
            foreach (FieldInfo f in UnityEngine.Cloner.SerializedFields(target.GetType()).Where(f => f.DeclaringType.Assembly != typeof(Editor).Assembly))
            {
                UnityEngine.GUILayout.Label(f.Name + ": " + Show(f.GetValue(target)));
            }
            return false;
        }

        static string Show(object v)
        {
            if (v is UnityEngine.Object o) return o == null ? "None" : o.name;
            if (v is IEnumerable list && !(v is string)) return "[" + string.Join(", ", list.Cast<object>().Select(Show)) + "]";
            return v == null ? "None" : v.ToString();
        }
    }
}
