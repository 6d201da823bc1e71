// Stand-in for the Loom threading helper: Initialize puts its component in the scene once.
using UnityEngine;

public class Loom : MonoBehaviour
{
    static Loom current;

    /// <summary>Creates the "Loom" object the first time (and again if the scene was emptied).</summary>
    public static void Initialize()
    {
        if (current != null) return;
        GameObject go = new GameObject("Loom");
        current = go.AddComponent<Loom>();
    }
}
