// Stand-in for the user's hands on the UI: taps, typing, toggles, dropdowns, sliders and touches for the Player, and a dump of a tree (UI values, positions, rotations and scales, animator, audio and video states).
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    /// <summary>
    /// Drives UI controls the way a player's input would, and renders a sub-tree as text. The
    /// direct calls (Click, Type, SetToggle, Select, Slide) first pass the CanTouch checks, and
    /// when they return false they leave the cause in Reason. Pointer feeds a touch sequence
    /// through one shared PointerEventData: a Began phase presses the top-most hit, later phases
    /// drag it, and Ended or Canceled release it, so a sequence has to start with Began. The last
    /// position and hit are cached for IsPointerOverUI, which raycasts again at most once per
    /// frame. Raycast walks screen-space canvases in hierarchy order and keeps the last graphic it
    /// hits.
    /// </summary>
    public static class UIInputSimulator
    {
        /// <summary>Why the last call that returned false refused.</summary>
        public static string Reason { get; private set; }

        static PointerEventData pointer;
        static Vector2 lastPosition;
        static bool hasPosition;
        static int overFrame = -1;
        static GameObject overObject;

        static bool Refuse(string why) { Reason = why; return false; }

        /// <summary>The checks of a tap: active, reachable through every CanvasGroup above, and the control interactable.</summary>
        static bool CanTouch(GameObject go, Selectable control)
        {
            if (go == null) return Refuse("no object");
            if (!go.activeInHierarchy) return Refuse(go.name + " is not active");
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                bool stop = false;
                foreach (CanvasGroup g in t.GetComponents<CanvasGroup>())
                {
                    if (!g.enabled) continue;
                    if (!g.blocksRaycasts) return Refuse(go.name + " is blocked by the CanvasGroup on " + t.name + " (blocksRaycasts off)");
                    if (!g.interactable) return Refuse(go.name + " is blocked by the CanvasGroup on " + t.name + " (not interactable)");
                    if (g.ignoreParentGroups) stop = true;
                }
                if (stop) break;
            }
            if (control != null)
            {
                if (!control.enabled) return Refuse(control.GetType().Name + " on " + control.name + " is disabled");
                if (!control.interactable) return Refuse(control.GetType().Name + " on " + control.name + " is not interactable");
            }
            Reason = null;
            return true;
        }

        static T Control<T>(GameObject go) where T : Selectable
        {
            T c = go == null ? null : go.GetComponent<T>();
            if (c == null) Refuse((go == null ? "no object" : go.name) + " has no " + typeof(T).Name);
            return c;
        }

        static Vector2 ScreenCenter(GameObject go)
        {
            if (!(go.transform is RectTransform rt)) return Vector2.zero;
            Rect r = ScreenRect(rt);
            return r.center;
        }

        /// <summary>A tap on the object: pointer down, up and click go to the nearest objects at or above it that handle them.</summary>
        public static bool Click(GameObject go)
        {
            if (go == null) return Refuse("no object");
            GameObject clickTarget = ExecuteEvents.GetEventHandler<IPointerClickHandler>(go);
            GameObject downTarget = ExecuteEvents.GetEventHandler<IPointerDownHandler>(go);
            GameObject handler = clickTarget ?? downTarget;
            Selectable control = (handler != null ? handler.GetComponent<Selectable>() : null) ?? go.GetComponent<Selectable>();
            if (!CanTouch(go, control)) return false;
            if (handler == null && ExecuteEvents.GetEventHandler<IPointerUpHandler>(go) == null)
            {
                return Refuse("nothing on " + go.name + " or above it handles a tap" + (go.GetComponent<Dropdown>() != null ? " (use Select for a Dropdown)" : ""));
            }

            Vector2 pos = ScreenCenter(go);
            RaycastResult hit = new RaycastResult { gameObject = go };
            PointerEventData data = new PointerEventData(EventSystem.current)
            {
                position = pos,
                pressPosition = pos,
                button = PointerEventData.InputButton.Left,
                clickCount = 1,
                clickTime = Time.unscaledTime,
                eligibleForClick = true,
                pointerCurrentRaycast = hit,
            };
            // Unlike the event system's own input module, a Click sends no pointer enter or exit,
            // no initializePotentialDrag and no drag events.
            GameObject pressed = ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.pointerDownHandler);
            data.pointerPress = pressed ?? clickTarget;
            ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerUpHandler);
            if (clickTarget != null && data.pointerPress == clickTarget) ExecuteEvents.Execute(clickTarget, data, ExecuteEvents.pointerClickHandler);
            data.eligibleForClick = false;
            data.pointerPress = null;
            return true;
        }

        /// <summary>Types the whole text into an InputField (onValueChanged), then ends the edit (onEndEdit).</summary>
        public static bool Type(GameObject go, string text)
        {
            InputField field = Control<InputField>(go);
            if (field == null || !CanTouch(go, field)) return false;
            if (field.readOnly) return Refuse(go.name + " is read-only");
            field.text = text;
            field.onEndEdit.Invoke(field.text);
            return true;
        }

        /// <summary>Sets a Toggle; refuses when its group keeps it on.</summary>
        public static bool SetToggle(GameObject go, bool on)
        {
            Toggle toggle = Control<Toggle>(go);
            if (toggle == null || !CanTouch(go, toggle)) return false;
            toggle.isOn = on;
            if (toggle.isOn != on) return Refuse(go.name + " stays on: its ToggleGroup does not allow switching all off");
            return true;
        }

        /// <summary>Picks a Dropdown option by index.</summary>
        public static bool Select(GameObject go, int index)
        {
            Dropdown dropdown = Control<Dropdown>(go);
            if (dropdown == null || !CanTouch(go, dropdown)) return false;
            if (index < 0 || index >= dropdown.options.Count) return Refuse(go.name + " has no option " + index + " (" + dropdown.options.Count + " options)");
            dropdown.value = index;
            return true;
        }

        /// <summary>Picks a Dropdown option by its text.</summary>
        public static bool Select(GameObject go, string optionText)
        {
            Dropdown dropdown = Control<Dropdown>(go);
            if (dropdown == null || !CanTouch(go, dropdown)) return false;
            int index = dropdown.options.FindIndex(o => o != null && o.text == optionText);
            if (index < 0) return Refuse(go.name + " has no option \"" + optionText + "\"; options: " + string.Join(", ", dropdown.options.Select(o => "\"" + o?.text + "\"")));
            dropdown.value = index;
            return true;
        }

        /// <summary>Moves a Slider to a value (clamped by the slider).</summary>
        public static bool Slide(GameObject go, float value)
        {
            Slider slider = Control<Slider>(go);
            if (slider == null || !CanTouch(go, slider)) return false;
            slider.value = value;
            return true;
        }

        /// <summary>
        /// The UI part of a touch at a screen point: Input sees the touch, the top-most raycast target under
        /// the point gets the pointer events (enter/exit, down, up, click, drags), and the event system
        /// reports whether the pointer is over the UI.
        /// </summary>
        public static void Pointer(Vector2 screenPos, TouchPhase phase)
        {
            Input.SetPointer(screenPos, phase);
            lastPosition = screenPos;
            hasPosition = true;
            overFrame = -1;
            EventSystem es = EventSystem.current;
            if (es == null) return;

            RaycastResult hit = Raycast(screenPos);
            GameObject over = hit.gameObject;
            overObject = over;
            overFrame = Time.frameCount;
            if (pointer == null) pointer = new PointerEventData(es);
            PointerEventData p = pointer;
            p.button = PointerEventData.InputButton.Left;
            p.delta = phase == TouchPhase.Began ? Vector2.zero : screenPos - p.position;
            p.position = screenPos;
            p.pointerCurrentRaycast = hit;

            bool released = phase == TouchPhase.Ended || phase == TouchPhase.Canceled;
            if (phase == TouchPhase.Began)
            {
                EnterExit(p, over);
                Press(p, over);
            }
            if (released) Release(p, over, phase == TouchPhase.Canceled);
            else
            {
                EnterExit(p, over);
                Drag(p, es);
            }
        }

        static void Press(PointerEventData p, GameObject over)
        {
            p.eligibleForClick = true;
            p.dragging = false;
            p.pressPosition = p.position;
            GameObject pressed = ExecuteEvents.ExecuteHierarchy(over, p, ExecuteEvents.pointerDownHandler);
            if (pressed == null) pressed = ExecuteEvents.GetEventHandler<IPointerClickHandler>(over);
            float time = Time.unscaledTime;
            if (pressed != null && pressed == p.lastPress && time - p.clickTime < 0.3f) p.clickCount++;
            else p.clickCount = 1;
            p.clickTime = time;
            p.pointerPress = pressed;
            // The event system's input module sends initializePotentialDrag to this handler on
            // press; this stub does not.
            p.pointerDrag = ExecuteEvents.GetEventHandler<IDragHandler>(over);
        }

        static void Drag(PointerEventData p, EventSystem es)
        {
            if (p.pointerDrag == null || !p.IsPointerMoving()) return;
            float threshold = es.pixelDragThreshold;
            if (!p.dragging && (p.pressPosition - p.position).sqrMagnitude >= threshold * threshold)
            {
                ExecuteEvents.Execute(p.pointerDrag, p, ExecuteEvents.beginDragHandler);
                p.dragging = true;
            }
            if (!p.dragging) return;
            if (p.pointerPress != p.pointerDrag)
            {
                ExecuteEvents.Execute(p.pointerPress, p, ExecuteEvents.pointerUpHandler);
                p.eligibleForClick = false;
                p.pointerPress = null;
            }
            ExecuteEvents.Execute(p.pointerDrag, p, ExecuteEvents.dragHandler);
        }

        static void Release(PointerEventData p, GameObject over, bool canceled)
        {
            ExecuteEvents.Execute(p.pointerPress, p, ExecuteEvents.pointerUpHandler);
            GameObject clickHandler = ExecuteEvents.GetEventHandler<IPointerClickHandler>(over);
            if (!canceled && p.pointerPress != null && p.pointerPress == clickHandler && p.eligibleForClick)
            {
                ExecuteEvents.Execute(p.pointerPress, p, ExecuteEvents.pointerClickHandler);
            }
            p.eligibleForClick = false;
            p.pointerPress = null;
            // No drop event goes to the object under the pointer before endDrag, unlike the event
            // system's input module.
            if (p.pointerDrag != null && p.dragging) ExecuteEvents.Execute(p.pointerDrag, p, ExecuteEvents.endDragHandler);
            p.dragging = false;
            p.pointerDrag = null;
            EnterExit(p, null);
        }

        /// <summary>Exit to the objects the pointer left, enter to the ones it came over, up to their common parent.</summary>
        static void EnterExit(PointerEventData p, GameObject target)
        {
            GameObject old = p.pointerEnter;
            if (old == target) return;
            Transform common = null;
            if (old != null && target != null)
            {
                for (Transform t = target.transform; t != null && common == null; t = t.parent)
                {
                    if (old.transform.IsChildOf(t)) common = t;
                }
            }
            if (old != null)
            {
                for (Transform t = old.transform; t != null && t != common; t = t.parent) ExecuteEvents.Execute(t.gameObject, p, ExecuteEvents.pointerExitHandler);
            }
            p.pointerEnter = target;
            if (target != null)
            {
                for (Transform t = target.transform; t != null && t != common; t = t.parent) ExecuteEvents.Execute(t.gameObject, p, ExecuteEvents.pointerEnterHandler);
            }
        }

        /// <summary>For EventSystem.IsPointerOverGameObject: is there a UI raycast target at the pointer's last position (checked again each frame).</summary>
        internal static bool IsPointerOverUI()
        {
            if (!hasPosition || EventSystem.current == null) return false;
            if (overFrame != Time.frameCount)
            {
                overObject = Raycast(lastPosition).gameObject;
                overFrame = Time.frameCount;
            }
            return overObject != null && overObject.activeInHierarchy;
        }

        /// <summary>A RectTransform's screen rectangle: its world corners are pixels on a screen-space canvas.</summary>
        static Rect ScreenRect(RectTransform rt)
        {
            Vector3[] corners = new Vector3[4];
            rt.GetWorldCorners(corners);
            float xMin = corners.Min(c => c.x), xMax = corners.Max(c => c.x);
            float yMin = corners.Min(c => c.y), yMax = corners.Max(c => c.y);
            return Rect.MinMaxRect(xMin, yMin, xMax, yMax);
        }

        /// <summary>
        /// The top-most Graphic with raycastTarget under a screen point: root canvases in sorting order,
        /// each walked in hierarchy order (later siblings are drawn on top). A graphic needs an enabled
        /// GraphicRaycaster on its canvas; CanvasGroups that do not block raycasts and Masks clip.
        /// </summary>
        static RaycastResult Raycast(Vector2 pos)
        {
            List<Canvas> roots = new List<Canvas>();
            foreach (GameObject go in Scene.Roots()) CollectRootCanvases(go.transform, roots);
            // Canvases are ordered by sortingOrder alone, while the real event system also
            // compares sorting layers and graphic depth.
            roots = roots.OrderBy(c => c.sortingOrder).ToList();
            RaycastResult best = new RaycastResult();
            foreach (Canvas canvas in roots)
            {
                // World-space canvases are never hit here, whereas the real GraphicRaycaster tests
                // them through the canvas's event camera.
                if (canvas.renderMode == RenderMode.WorldSpace) continue;
                canvas.FitToScreen();
                Walk(canvas.transform, pos, false, false, ref best);
            }
            return best;
        }

        static void CollectRootCanvases(Transform t, List<Canvas> roots)
        {
            if (!t.gameObject.activeInHierarchy) return;
            Canvas c = t.GetComponent<Canvas>();
            if (c != null && c.enabled) { roots.Add(c); return; }
            for (int i = 0; i < t.childCount; i++) CollectRootCanvases(t.GetChild(i), roots);
        }

        static void Walk(Transform t, Vector2 pos, bool blocked, bool raycastable, ref RaycastResult best)
        {
            GameObject go = t.gameObject;
            if (!go.activeSelf) return;
            Canvas canvas = go.GetComponent<Canvas>();
            if (canvas != null && canvas.enabled)
            {
                GraphicRaycaster raycaster = go.GetComponent<GraphicRaycaster>();
                raycastable = raycaster != null && raycaster.enabled;
            }
            foreach (CanvasGroup g in go.GetComponents<CanvasGroup>())
            {
                if (!g.enabled) continue;
                blocked = g.ignoreParentGroups ? !g.blocksRaycasts : blocked || !g.blocksRaycasts;
            }
            RectTransform rt = t as RectTransform;
            foreach (Mask m in go.GetComponents<Mask>())
            {
                if (m.enabled && rt != null && !ScreenRect(rt).Contains(pos)) return;
            }
            if (raycastable && !blocked && rt != null)
            {
                foreach (Graphic g in go.GetComponents<Graphic>())
                {
                    if (!g.enabled || !g.raycastTarget) continue;
                    // A hit is the plain RectTransform rectangle, while the real raycaster also
                    // asks ICanvasRaycastFilter components, such as an Image with an alpha hit
                    // threshold.
                    if (!ScreenRect(rt).Contains(pos)) break;
                    best = new RaycastResult { gameObject = go };
                    break;
                }
            }
            for (int i = 0; i < t.childCount; i++) Walk(t.GetChild(i), pos, blocked, raycastable, ref best);
        }

        /// <summary>The sub-tree as text for the Player: one line per node, indented by depth, with the UI values.</summary>
        public static string Dump(Transform root)
        {
            StringBuilder sb = new StringBuilder();
            if (root != null) DumpNode(root, 0, sb);
            return sb.ToString();
        }

        static void DumpNode(Transform t, int level, StringBuilder sb)
        {
            sb.Append(' ', level * 2).Append(t.name);
            if (!t.gameObject.activeSelf) sb.Append(" [inactive]");
            if (!(t is RectTransform) && t.position != Vector3.zero) sb.Append(" at ").Append(t.position);
            if (!(t is RectTransform) && t.rotation != Quaternion.identity) sb.Append(" rotation ").Append(t.eulerAngles);
            if (!(t is RectTransform) && t.lossyScale != Vector3.one) sb.Append(" scale ").Append(t.lossyScale);
            List<string> parts = new List<string>();
            foreach (Component c in t.gameObject.GetComponents<Component>())
            {
                if (c is Transform || c is CanvasRenderer) continue;
                string part = Describe(c);
                if (c is Selectable s && !s.interactable) part += " not interactable";
                if (c is Behaviour b && !b.enabled) part += " (disabled)";
                parts.Add(part);
            }
            if (parts.Count > 0) sb.Append("  ").Append(string.Join(", ", parts));
            sb.Append('\n');
            for (int i = 0; i < t.childCount; i++) DumpNode(t.GetChild(i), level + 1, sb);
        }

        static string Quote(string s) { return "\"" + (s ?? "").Replace("\r", "\\r").Replace("\n", "\\n") + "\""; }
        static string Num(float f) { return f.ToString("0.###", CultureInfo.InvariantCulture); }
        static string AssetName(Object o) { return o == null ? "(none)" : o.name == "" ? o.GetType().Name : o.name; }

        static string Describe(Component c)
        {
            switch (c)
            {
                case Text text: return "Text " + Quote(text.text);
                case InputField field: return "InputField " + Quote(field.text);
                case Toggle toggle: return "Toggle " + (toggle.isOn ? "on" : "off");
                case Slider slider: return "Slider " + Num(slider.value);
                case Dropdown dropdown:
                    string option = dropdown.value >= 0 && dropdown.value < dropdown.options.Count ? Quote(dropdown.options[dropdown.value]?.text) : "(no options)";
                    return "Dropdown " + dropdown.value + " " + option;
                case Image image: return "Image " + AssetName(image.overrideSprite);
                case RawImage raw: return "RawImage " + AssetName(raw.texture);
                case CanvasGroup group: return "CanvasGroup alpha=" + Num(group.alpha);
                case Animator animator:
                    return "Animator " + Quote(animator.CurrentState) + (animator.speed != 1f ? " speed=" + Num(animator.speed) : "") + string.Concat(animator.TrueBools.Select(b => " " + b));
                case AudioSource audio: return "AudioSource " + AssetName(audio.clip) + (audio.isPlaying ? " playing" : "");
                case Video.VideoPlayer video: return "VideoPlayer " + (video.source == Video.VideoSource.Url ? video.url : AssetName(video.clip)) + (video.isPlaying ? " playing" : "");
                case MeshRenderer mesh: return "MeshRenderer " + AssetName(mesh.sharedMaterial == null ? null : mesh.sharedMaterial.mainTexture);
                case LineRenderer line: return "LineRenderer" + string.Concat(Enumerable.Range(0, line.positionCount).Select(i => " " + line.GetPosition(i)));
                default: return c.GetType().Name;
            }
        }
    }
}
