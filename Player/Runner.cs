// The start: does Unity's part. It opens a root view as the scene, runs the frame loop, and carries out
// the user's and the device's commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Player
{
    /// <summary>
    /// Drives the engine from commands. Open builds the scene from a view prefab, Frames advances
    /// EngineLoop in fixed steps, and Execute parses one line, carries it out through
    /// UIInputSimulator, Input, the camera, AR types or NativeCommands, and writes the result to
    /// Output.
    /// </summary>
    public class Runner
    {
        /// <summary>
        /// Each frame advances the engine by this fixed step, whatever time really passed; Wait
        /// converts seconds with it, so 30 frames count as one second.
        /// </summary>
        public const float FrameTime = 1f / 30f;

        /// <summary>When false, frames run as fast as they can (tests); the Player runs them in real time.</summary>
        public bool RealTime { get; set; } = true;
        /// <summary>
        /// Set by the quit command or by an engine quit request; once set, Frames runs nothing
        /// more.
        /// </summary>
        public bool Quit { get; private set; }
        public Action<string> Output { get; set; } = line => { Console.Out.WriteLine(line); Console.Out.Flush(); };

        /// <summary>Opens a root view as the scene: what its scene would hold.</summary>
        public void Open(string view)
        {
            GameObject prefab = Resources.Load<GameObject>(view);
            if (prefab == null) throw new ArgumentException("No view named " + view);
            GameObject root = UnityEngine.Object.Instantiate(prefab);
            // The view's children are the scene's root objects, as in a Unity scene.
            foreach (Transform child in root.transform) child.SetParent(null);
            // Destroying the emptied wrapper at once leaves only its former children in the scene
            // for the next frame.
            UnityEngine.Object.DestroyImmediate(root);
            Frames(1);
        }

        public void Frames(int count)
        {
            for (int i = 0; i < count && !Quit; i++)
            {
                DateTime start = DateTime.UtcNow;
                EngineLoop.Frame(FrameTime);
                if (Application.QuitRequested) Quit = true;
                if (RealTime)
                {
                    // The sleep fills the rest of the frame budget: a frame that took 10 ms gives
                    // 33.33 - 10, truncated to 23 ms of sleep, and a frame over budget gives a
                    // negative rest and no sleep.
                    int rest = (int)(FrameTime * 1000 - (DateTime.UtcNow - start).TotalMilliseconds);
                    if (rest > 0) Thread.Sleep(rest);
                }
            }
        }

        /// <summary>
        /// Rounds seconds to whole frames, with at least one: 0.5 s gives 15 frames, and 0.01 s
        /// rounds to 0 and becomes 1.
        /// </summary>
        public void Wait(float seconds) { Frames(Math.Max(1, (int)Math.Round(seconds / FrameTime))); }

        /// <summary>Runs frames until the condition holds or the time runs out; tells whether it held.</summary>
        public bool WaitUntil(Func<bool> condition, float seconds)
        {
            // The deadline is wall-clock time, so with RealTime off many more frames fit before
            // it; the 1 ms sleep paces that faster loop.
            DateTime end = DateTime.UtcNow.AddSeconds(seconds);
            while (!condition())
            {
                if (DateTime.UtcNow > end || Quit) return false;
                Frames(1);
                if (!RealTime) Thread.Sleep(1);
            }
            return true;
        }

        /// <summary>
        /// Splits on whitespace outside double quotes and drops the quotes; a pair of quotes makes
        /// an argument even when it is empty. For example, type Name "" passes an empty string, and
        /// a"b c"d gives the single argument ab cd.
        /// </summary>
        public static List<string> Split(string line)
        {
            List<string> parts = new List<string>();
            StringBuilder current = null;
            bool quoted = false;
            foreach (char c in line)
            {
                if (c == '"') { quoted = !quoted; current = current ?? new StringBuilder(); continue; }
                if (char.IsWhiteSpace(c) && !quoted)
                {
                    if (current != null) { parts.Add(current.ToString()); current = null; }
                    continue;
                }
                (current = current ?? new StringBuilder()).Append(c);
            }
            if (current != null) parts.Add(current.ToString());
            return parts;
        }

        static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

        /// <summary>Finds an object by its path from a scene root, or by its name; PATH#N is the N-th object of that path or name, in hierarchy order (list items share one name).</summary>
        public static GameObject FindObject(string path)
        {
            // hash > 0 requires a name before the '#'. Panel#2 becomes the tail /Panel, which
            // matches paths ending in /Panel but not /MyPanel, and counts from 1 over all objects,
            // inactive ones included. #0 or an index past the end gives null.
            int hash = path.LastIndexOf('#');
            if (hash > 0 && int.TryParse(path.Substring(hash + 1), out int n))
            {
                string tail = "/" + path.Substring(0, hash).TrimStart('/');
                return UnityEngine.Scene.Roots().SelectMany(r => r.GetComponentsInChildren<Transform>(true))
                    .Where(t => ScenePath(t).EndsWith(tail)).Select(t => t.gameObject).ElementAtOrDefault(n - 1);
            }
            // A plain name goes to GameObject.Find unchanged; a path is anchored at a scene root
            // by exactly one leading slash.
            GameObject go = GameObject.Find(path.Contains("/") ? "/" + path.TrimStart('/') : path);
            if (go != null) return go;
            // Next, each root is matched by its own name, or by a path below it resolved with
            // Transform.Find.
            foreach (GameObject root in UnityEngine.Scene.Roots())
            {
                if (path == root.name) return root;
                if (path.StartsWith(root.name + "/"))
                {
                    Transform t = root.transform.Find(path.Substring(root.name.Length + 1));
                    if (t != null) return t.gameObject;
                }
            }
            // Last resort: the first object anywhere whose name equals the whole argument.
            return UnityEngine.Scene.AllObjects().FirstOrDefault(g => g.name == path);
        }

        /// <summary>
        /// Walks up the parents, so a child C of root R gives /R/C.
        /// </summary>
        static string ScenePath(Transform t) { return t == null ? "" : ScenePath(t.parent) + "/" + t.name; }

        GameObject Target(List<string> args)
        {
            GameObject go = FindObject(args[1]);
            if (go == null) throw new ArgumentException("no object " + args[1]);
            return go;
        }

        /// <summary>
        /// A refusal from the simulator is printed together with the simulator's reason for it.
        /// </summary>
        void Report(bool ok, string what) { Output(ok ? "> " + what : "> refused: " + what + " (" + UIInputSimulator.Reason + ")"); }

        /// <summary>Carries out one command, then runs a frame.</summary>
        public void Execute(string line)
        {
            List<string> args = Split(line);
            // Blank lines and lines whose first word starts with # do nothing, and no frame runs
            // for them.
            if (args.Count == 0 || args[0].StartsWith("#")) return;
            try
            {
                Run(args);
            }
            catch (Exception ex)
            {
                // A failing command is reported instead of ending the session; the inner
                // exception's message is used when there is one.
                Output("> error: " + (ex.InnerException ?? ex).Message);
            }
            // Every other command is followed by one frame, so its effects are processed before
            // the next line; wait and frames have already run their own frames.
            if (!Quit && args[0] != "wait" && args[0] != "frames") Frames(1);
        }

        void Run(List<string> args)
        {
            switch (args[0])
            {
                case "click":
                    Report(UIInputSimulator.Click(Target(args)), "click " + args[1]);
                    break;
                case "type":
                    Report(UIInputSimulator.Type(Target(args), args.Count > 2 ? args[2] : ""), "type " + args[1]);
                    break;
                case "toggle":
                    Report(UIInputSimulator.SetToggle(Target(args), args.Count < 3 || args[2] == "on" || args[2] == "true"), "toggle " + args[1]);
                    break;
                case "select":
                    GameObject dropdown = Target(args);
                    // A whole number selects an option by index; anything else selects it by its
                    // text.
                    Report(int.TryParse(args[2], out int index) ? UIInputSimulator.Select(dropdown, index) : UIInputSimulator.Select(dropdown, args[2]), "select " + args[1]);
                    break;
                case "slide":
                    Report(UIInputSimulator.Slide(Target(args), F(args[2])), "slide " + args[1]);
                    break;
                case "touch":
                    // A tap is pointer down, one frame, then pointer up, and Execute runs one more
                    // frame after it.
                    Vector2 p = new Vector2(F(args[1]), F(args[2]));
                    UIInputSimulator.Pointer(p, TouchPhase.Began);
                    Frames(1);
                    UIInputSimulator.Pointer(p, TouchPhase.Ended);
                    break;
                case "drag":
                    // Steps default to 10; an unknown button name gives index -1, which Drag
                    // refuses.
                    Drag(new Vector2(F(args[1]), F(args[2])), new Vector2(F(args[3]), F(args[4])), args.Count > 5 ? int.Parse(args[5]) : 10, args.Count > 6 ? Array.IndexOf(MouseButtons, args[6]) : 0);
                    break;
                case "inspect":
                    Inspect(Target(args), args.Count > 2 ? args[2] : null);
                    break;
                case "key":
                    // Key names match KeyCode ignoring case, so key escape works.
                    Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), args[1], true));
                    break;
                case "scroll":
                    Input.Scroll(F(args[1]));
                    break;
                case "camera":
                    CameraCommand(args);
                    break;
                case "native":
                    Output("> " + NativeCommands.Run(args.Skip(1).ToList()));
                    break;
                case "plane":
                    PlaneCommand(args);
                    break;
                case "tracking":
                    UnityEngine.XR.ARFoundation.ARSession.notTrackingReason = (UnityEngine.XR.ARSubsystems.NotTrackingReason)Enum.Parse(typeof(UnityEngine.XR.ARSubsystems.NotTrackingReason), args[1], true);
                    Output("> not tracking: " + UnityEngine.XR.ARFoundation.ARSession.notTrackingReason);
                    break;
                case "wait":
                    Wait(F(args[1]));
                    break;
                case "frames":
                    Frames(int.Parse(args[1]));
                    break;
                case "dump":
                    if (args.Count > 1) Output(UIInputSimulator.Dump(Target(args).transform));
                    else
                    {
                        foreach (GameObject root in UnityEngine.Scene.Roots()) Output(UIInputSimulator.Dump(root.transform));
                        foreach (string label in GUI.LastLabels) Output("GUI " + label);
                    }
                    break;
                case "quit":
                    Quit = true;
                    break;
                default:
                    Output("> unknown command " + args[0]);
                    break;
            }
        }

        /// <summary>
        /// The index in this array is the mouse button number: left is 0, right is 1, middle is 2.
        /// </summary>
        static readonly string[] MouseButtons = { "left", "right", "middle" };

        /// <summary>A drag by a finger, or with the right or middle mouse button (which the UI does not see).</summary>
        void Drag(Vector2 from, Vector2 to, int steps, int button)
        {
            if (button < 0) throw new ArgumentException("drag X1 Y1 X2 Y2 [STEPS] [left|right|middle]");
            // Button 0 goes through the UI simulator; the other buttons go straight to Input, so
            // UI elements do not receive them.
            Action<Vector2, TouchPhase> pointer = button == 0 ? UIInputSimulator.Pointer : (p, phase) => Input.SetPointer(p, phase, button);
            pointer(from, TouchPhase.Began);
            Frames(1);
            // The pointer moves in even steps, one frame each: from (0,0) to (100,0) in 10 steps
            // it passes 10, 20, and so on up to 100, then ends at the target.
            for (int i = 1; i <= steps; i++)
            {
                pointer(Vector2.Lerp(from, to, (float)i / steps), TouchPhase.Moved);
                Frames(1);
            }
            pointer(to, TouchPhase.Ended);
        }

        /// <summary>inspect PATH [BUTTON]: opens the custom inspectors (UnityEditor) of the object's components, presses a button in them and prints what they draw.</summary>
        void Inspect(GameObject go, string button)
        {
            foreach (Component c in go.GetComponents<Component>())
            {
                // Looks only in the component's own assembly, for an Editor subclass whose
                // CustomEditor attribute names exactly this component type; editors for base types
                // do not match.
                Type type = c.GetType().Assembly.GetTypes().FirstOrDefault(t => typeof(UnityEditor.Editor).IsAssignableFrom(t)
                    && (t.GetCustomAttributes(typeof(UnityEditor.CustomEditor), true).FirstOrDefault() as UnityEditor.CustomEditor)?.inspectedType == c.GetType());
                if (type == null) continue;
                UnityEditor.Editor editor = (UnityEditor.Editor)ScriptableObject.CreateInstance(type);
                editor.target = c;
                if (button != null) GUILayout.PressButton(button);
                // Labels are cleared before drawing so the output lists only what this inspector
                // draws.
                GUI.LastLabels.Clear();
                editor.OnInspectorGUI();
                Output("> inspector " + type.Name + ": " + string.Join("; ", GUI.LastLabels));
            }
        }

        static Transform CameraTransform()
        {
            Camera cam = Camera.main;
            if (cam == null) throw new InvalidOperationException("no camera");
            return cam.transform;
        }

        /// <summary>camera move|turn x y z: moves or turns the AR camera by that much; camera at|look x y z sets its pose.</summary>
        void CameraCommand(List<string> args)
        {
            Transform cam = CameraTransform();
            // All four modes need three numbers, and these are parsed before the mode is checked.
            Vector3 v = new Vector3(F(args[2]), F(args[3]), F(args[4]));
            switch (args[1])
            {
                case "move": cam.position += v; break;
                // Multiplying on the right turns the camera about its own axes, so turn 0 90 0
                // yaws it about its local up.
                case "turn": cam.rotation = cam.rotation * Quaternion.Euler(v); break;
                case "at": cam.position = v; break;
                case "look": cam.rotation = Quaternion.Euler(v); break;
                default: throw new ArgumentException("camera move|turn|at|look x y z");
            }
            Output("> camera at " + cam.position + " rotation " + cam.eulerAngles);
        }

        /// <summary>plane x y z [nx ny nz]: AR Foundation reports a plane.</summary>
        void PlaneCommand(List<string> args)
        {
            UnityEngine.XR.ARFoundation.ARPlaneManager manager = UnityEngine.Object.FindObjectOfType<UnityEngine.XR.ARFoundation.ARPlaneManager>();
            if (manager == null) throw new InvalidOperationException("no ARPlaneManager");
            // The normal is used only when all three of its numbers are given; otherwise the plane
            // faces up, which makes it horizontal.
            Vector3 normal = args.Count > 6 ? new Vector3(F(args[4]), F(args[5]), F(args[6])) : Vector3.up;
            manager.ReportPlane(new Vector3(F(args[1]), F(args[2]), F(args[3])), normal);
            Output("> plane reported");
        }
    }
}
