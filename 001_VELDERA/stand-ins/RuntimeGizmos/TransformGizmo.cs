// Stand-in for the app's copy of the RuntimeGizmos transform gizmo: a tap selects the object under the pointer (no handles are drawn or dragged).
using System.Collections.Generic;
using common;
using UnityEngine;
using UnityEngine.EventSystems;

namespace RuntimeGizmos
{
    public enum TransformType { Move, Rotate, Scale }

    /// <summary>
    /// While enabled, a tap that is not on the UI casts a ray from the main camera: the object hit becomes
    /// hitObj and the only target; a tap on nothing clears both.
    /// </summary>
    public class TransformGizmo : MonoSingleton<TransformGizmo>
    {
        /// <summary>The object the last tap selected, or null.</summary>
        public static GameObject hitObj;

        public TransformType transformType = TransformType.Move;

        readonly List<Transform> targetRootsOrdered = new List<Transform>();

        void Update()
        {
            if (!Input.GetMouseButtonDown(0)) return;
            if (EventSystem.current != null && EventSystem.current.IsPointerOverGameObject()) return;
            Camera cam = Camera.main;
            if (cam == null) return;

            if (Physics.Raycast(cam.ScreenPointToRay(Input.mousePosition), out RaycastHit hit))
            {
                hitObj = hit.transform.gameObject;
                ClearTargets(false);
                AddTarget(hit.transform, false);
            }
            else
            {
                hitObj = null;
                ClearTargets(false);
            }
        }

        /// <summary>Adds a target; addCommand (record it for undo) is ignored here.</summary>
        public void AddTarget(Transform target, bool addCommand = true)
        {
            if (target == null || targetRootsOrdered.Contains(target)) return;
            targetRootsOrdered.Add(target);
        }

        /// <summary>Drops every target; addCommand (record it for undo) is ignored here.</summary>
        public void ClearTargets(bool addCommand = true)
        {
            targetRootsOrdered.Clear();
        }
    }
}
