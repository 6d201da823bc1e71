/*
 * Adds spiral-motion shortcuts for Transform and Rigidbody, each building a tween with the spiral
 * plugin whose end value is an axis rather than a target position. Both overloads adjust their
 * inputs the same way, create the tween through DOTween.To, then copy mode, speed, frequency,
 * depth and snapping into the tween's plugin options before returning it.
 */
using DG.Tweening.Plugins;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTweenProShortcuts
    {
        static DOTweenProShortcuts()
        {
            SpiralPlugin _unused = new SpiralPlugin();
        }

        #region Spiral

        public static Tweener DOSpiral(
            this Transform target, float duration, Vector3? axis = null, SpiralMode mode = SpiralMode.Expand,
            float speed = 1f, float frequency = 10f, float depth = 0f, bool snapping = false)
        {
            // A speed near zero is replaced by 1, and a missing or zero axis falls back to
            // Vector3.forward, so the plugin always receives a nonzero axis.
            if (Mathf.Approximately(speed, 0)) speed = 1f;
            if (axis == null || axis == Vector3.zero)
                axis = Vector3.forward;

            // The getter and setter work on localPosition, so the spiral is measured in the
            // parent's space.
            var t = DOTween.To(SpiralPlugin.Get(),
                    () => target.localPosition,
                    x => target.localPosition = x,
                    axis.Value, duration)
                .SetTarget(target);
            // The options are written after the tween is created and before it is handed back to
            // the caller.
            t.plugOptions.mode = mode;
            t.plugOptions.speed = speed;
            t.plugOptions.frequency = frequency;
            t.plugOptions.depth = depth;
            t.plugOptions.snapping = snapping;

            return t;
        }

        public static Tweener DOSpiral(
            this Rigidbody target, float duration, Vector3? axis = null, SpiralMode mode = SpiralMode.Expand,
            float speed = 1f, float frequency = 10f, float depth = 0f, bool snapping = false)
        {
            if (Mathf.Approximately(speed, 0)) speed = 1f;
            if (axis == null || axis == Vector3.zero)
                axis = Vector3.forward;

            // Unlike the Transform overload, this one reads the world-space position and writes
            // through MovePosition.
            var t = DOTween.To(SpiralPlugin.Get(),
                    () => target.position,
                    target.MovePosition,
                    axis.Value, duration)
                .SetTarget(target);
            t.plugOptions.mode = mode;
            t.plugOptions.speed = speed;
            t.plugOptions.frequency = frequency;
            t.plugOptions.depth = depth;
            t.plugOptions.snapping = snapping;

            return t;
        }

        #endregion
    }
}
