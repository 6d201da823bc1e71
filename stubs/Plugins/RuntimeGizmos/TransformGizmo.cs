// Stand-in for the app's copy of the RuntimeGizmos transform gizmo: a tap selects the placed object under the pointer, and a drag that goes on from that tap moves, rotates or scales it (no handles are drawn).
using System.Collections.Generic;
using common;
using UnityEngine;
using UnityEngine.EventSystems;

namespace RuntimeGizmos
{
    public enum TransformType { Move, Rotate, Scale }

    /// <summary>
    /// While enabled, a tap that is not on the UI casts a ray from the main camera: the placed object hit
    /// becomes hitObj and the only target; a tap on nothing clears both. While the pointer stays down after
    /// selecting, its moves apply to the object by transformType.
    /// </summary>
    public class TransformGizmo : MonoSingleton<TransformGizmo>
    {
        /// <summary>The object the last tap selected, or null.</summary>
        public static GameObject hitObj;

        public TransformType transformType = TransformType.Move;

        /// <summary>Degrees about the up axis per pixel of a horizontal drag.</summary>
        const float RotateSpeed = 0.5f;
        /// <summary>Pixels of a horizontal drag that double (or halve) the scale.</summary>
        const float ScaleDoublingPixels = 200f;

        readonly List<Transform> targetRootsOrdered = new List<Transform>();
        Transform dragged;
        Vector3 lastPointer;

        void Update()
        {
            Camera cam = Camera.main;
            if (cam == null) return;
            if (Input.GetMouseButtonDown(0)) Select(cam);
            else if (Input.GetMouseButton(0) && dragged != null) Drag(cam, dragged, lastPointer, Input.mousePosition);
            lastPointer = Input.mousePosition;
        }

        void Select(Camera cam)
        {
            dragged = null;
            if (EventSystem.current != null && EventSystem.current.IsPointerOverGameObject()) return;
            if (Physics.Raycast(cam.ScreenPointToRay(Input.mousePosition), out RaycastHit hit))
            {
                dragged = Placed(hit.transform);
                hitObj = dragged.gameObject;
                ClearTargets(false);
                AddTarget(dragged, false);
            }
            else
            {
                hitObj = null;
                ClearTargets(false);
            }
        }

        /// <summary>The object the app placed: the ancestor right under Root, where the collider sits on a child.</summary>
        static Transform Placed(Transform hit)
        {
            for (Transform t = hit; t.parent != null; t = t.parent)
            {
                if (t.parent.name == "Root") return t;
            }
            return hit;
        }

        /// <summary>Move follows the pointer in the camera's plane at the object's depth; Rotate turns it about the up axis; Scale scales it evenly.</summary>
        void Drag(Camera cam, Transform target, Vector3 before, Vector3 now)
        {
            switch (transformType)
            {
                case TransformType.Move:
                    float depth = cam.WorldToViewportPoint(target.position).z;
                    target.position += cam.ScreenToWorldPoint(new Vector3(now.x, now.y, depth)) - cam.ScreenToWorldPoint(new Vector3(before.x, before.y, depth));
                    break;
                case TransformType.Rotate:
                    target.Rotate(Vector3.up, -(now.x - before.x) * RotateSpeed, Space.World);
                    break;
                case TransformType.Scale:
                    target.localScale *= Mathf.Pow(2f, (now.x - before.x) / ScaleDoublingPixels);
                    break;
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
