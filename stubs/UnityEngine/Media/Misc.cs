// Stand-in for smaller UnityEngine types: ScriptableObject and Random.
using System;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject o = (ScriptableObject)Activator.CreateInstance(type, true);
            o.name = "";
            return o;
        }
    }

    /// <summary>Unity's random numbers, from one System.Random.</summary>
    public static class Random
    {
        static readonly System.Random rng = new System.Random();
        /// <summary>An int in [min, max), max excluded; min if the range is empty.</summary>
        public static int Range(int min, int max) { return max <= min ? min : rng.Next(min, max); }
    }
}
