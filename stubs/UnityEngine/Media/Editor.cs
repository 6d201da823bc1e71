// Stand-in for Unity's UnityEditor inspector types: enough for an inspector script to compile; there is no editor.
using System;

namespace UnityEditor
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public sealed class CustomEditor : Attribute
    {
        public CustomEditor(Type inspectedType) { this.inspectedType = inspectedType; }
        public CustomEditor(Type inspectedType, bool editorForChildClasses) : this(inspectedType) { }
        public Type inspectedType { get; }
    }

    public class Editor : UnityEngine.ScriptableObject
    {
        public UnityEngine.Object target { get; set; }

        public virtual void OnInspectorGUI() { DrawDefaultInspector(); }
        public bool DrawDefaultInspector() { return false; }
    }

    public static class EditorUtility
    {
        public static void SetDirty(UnityEngine.Object target) { }
    }
}
