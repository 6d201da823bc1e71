// Stand-in for Unity's immediate-mode GUI: labels are recorded for the Player and tests, buttons report the Player's clicks (TextAnchor is in UI/Canvas.cs).
using System.Collections.Generic;

namespace UnityEngine
{

    public class GUIStyleState
    {
        public Color textColor { get; set; } = Color.black;
    }

    public class GUIStyle
    {
        public int fontSize { get; set; }
        public TextAnchor alignment { get; set; } = TextAnchor.UpperLeft;
        public GUIStyleState normal { get; set; } = new GUIStyleState();
    }

    public sealed class GUILayoutOption { }

    public static class GUI
    {
        /// <summary>The texts drawn by GUI.Label, in order; whoever draws a frame clears it first.</summary>
        public static readonly List<string> LastLabels = new List<string>();

        public static void Label(Rect position, string text) { LastLabels.Add(text); }
        public static void Label(Rect position, string text, GUIStyle style) { LastLabels.Add(text); }
    }

    public static class GUILayout
    {
        static readonly HashSet<string> pendingClicks = new HashSet<string>();

        /// <summary>The Player clicks a button: the next GUILayout.Button with this label returns true, once.</summary>
        public static void PressButton(string label) { lock (pendingClicks) pendingClicks.Add(label); }

        public static bool Button(string text, params GUILayoutOption[] options)
        {
            lock (pendingClicks) return pendingClicks.Remove(text);
        }
        public static void Label(string text, params GUILayoutOption[] options) { GUI.LastLabels.Add(text); }
    }
}
