// Stand-in for Unity's animation components: Animator and legacy Animation keep their current state and advance its time each frame, the Animator sending its Animation Events; ParticleSystem does nothing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8, Clamp = 1 }

    public class AnimationClip : Object
    {
        public AnimationClip() { name = ""; }
        public float length { get; set; } = 1f;
        public WrapMode wrapMode { get; set; }
    }

    /// <summary>An Animation Event: the clip sends functionName to its object when its time reaches time (seconds).</summary>
    [Serializable]
    public sealed class AnimationEvent
    {
        [SerializeField] float m_Time;
        [SerializeField] string m_FunctionName;

        public float time { get { return m_Time; } set { m_Time = value; } }
        public string functionName { get { return m_FunctionName; } set { m_FunctionName = value; } }
    }

    [Serializable]
    public class AnimationCurve
    {
    }

    public struct AnimatorStateInfo
    {
    }

    public struct AnimatorClipInfo
    {
    }

    /// <summary>
    /// An animator without a state machine: Play sets the current state, whose normalized time grows by
    /// deltaTime * speed over a state length of one second; parameters are kept as set.
    /// </summary>
    public class Animator : Behaviour
    {
        /// <summary>The state the controller enters first; Rebind goes back to it.</summary>
        [SerializeField] string m_DefaultState = "";
        [SerializeField] string m_CurrentState;
        [SerializeField] float m_Speed = 1f;
        /// <summary>The Animation Events of the playing clip, which loops: each is sent every time the state's time passes its own.</summary>
        [SerializeField] AnimationEvent[] m_Events = new AnimationEvent[0];
        float normalizedTime;
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        readonly Dictionary<int, string> layerStates = new Dictionary<int, string>();
        readonly Dictionary<int, float> layerTimes = new Dictionary<int, float>();

        const float StateLength = 1f;

        /// <summary>The current state's name on the base layer, for the Player and tests.</summary>
        public string CurrentState { get { return m_CurrentState ?? m_DefaultState; } }
        /// <summary>The bool parameters (and triggers) that are set, for the Player's dump.</summary>
        internal IEnumerable<string> TrueBools { get { return parameters.Where(p => p.Value is bool b && b).Select(p => p.Key); } }

        public float speed { get { return m_Speed; } set { m_Speed = value; } }

        public void Play(string stateName) { Play(stateName, -1, float.NegativeInfinity); }
        public void Play(string stateName, int layer) { Play(stateName, layer, float.NegativeInfinity); }
        public void Play(string stateName, int layer, float normalizedTime)
        {
            int l = Math.Max(0, layer);
            string previous = StateOf(l);
            SetState(l, stateName, float.IsNegativeInfinity(normalizedTime) ? (previous == stateName ? TimeOf(l) : 0f) : normalizedTime);
        }

        string StateOf(int layer) { return layer == 0 ? CurrentState : layerStates.TryGetValue(layer, out string s) ? s : ""; }
        float TimeOf(int layer) { return layer == 0 ? normalizedTime : layerTimes.TryGetValue(layer, out float t) ? t : 0f; }
        void SetState(int layer, string state, float time)
        {
            if (layer == 0) { m_CurrentState = state; normalizedTime = time; }
            else { layerStates[layer] = state; layerTimes[layer] = time; }
        }

        T Get<T>(string name) { return parameters.TryGetValue(name, out object v) && v is T t ? t : default(T); }
        public void SetBool(string name, bool value) { parameters[name] = value; }
        public bool GetBool(string name) { return Get<bool>(name); }
        /// <summary>A trigger stays set until it is reset: there is no state machine to consume it.</summary>
        public void SetTrigger(string name) { parameters[name] = true; }

        /// <summary>Goes back to the default state at time zero, with the parameters cleared.</summary>
        public void Rebind()
        {
            m_CurrentState = null;
            normalizedTime = 0f;
            layerStates.Clear();
            layerTimes.Clear();
            parameters.Clear();
        }

        /// <summary>Advances the states by deltaTime seconds.</summary>
        public void Update(float deltaTime)
        {
            float step = deltaTime * m_Speed / StateLength;
            float before = normalizedTime;
            normalizedTime += step;
            foreach (AnimationEvent e in m_Events)
            {
                if (Mathf.Floor(before - e.time) != Mathf.Floor(normalizedTime - e.time)) SendMessage(e.functionName);
            }
            foreach (int l in layerTimes.Keys.ToList()) layerTimes[l] += step;
        }

        internal override void OnUpdate() { Update(Time.deltaTime); }
    }

    public class AnimationState
    {
        public string name { get; internal set; }
        public AnimationClip clip { get; internal set; }
        public float speed { get; set; } = 1f;
        public float time { get; set; }
        public float length { get { return clip == null ? 1f : clip.length; } }
        public bool enabled { get; set; }
        public WrapMode wrapMode { get; set; }
    }

    /// <summary>The legacy animation component: named clips whose states play, advance and stop at their end.</summary>
    public class Animation : Behaviour, IEnumerable
    {
        [SerializeField] AnimationClip m_Animation;
        [SerializeField] List<AnimationClip> m_Animations = new List<AnimationClip>();
        [SerializeField] WrapMode m_WrapMode;
        [SerializeField] bool m_PlayAutomatically = true;
        readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
        public bool isPlaying { get { return States().Any(s => s.enabled); } }

        IEnumerable<AnimationState> States()
        {
            foreach (AnimationClip c in m_Animations.Concat(new[] { m_Animation }))
            {
                if (c != null && !states.ContainsKey(c.name)) states[c.name] = new AnimationState { name = c.name, clip = c, wrapMode = c.wrapMode };
            }
            return states.Values.ToList();
        }
        public IEnumerator GetEnumerator() { return States().GetEnumerator(); }

        public AnimationState this[string name] { get { return States().FirstOrDefault(s => s.name == name); } }

        public bool Play() { return m_Animation != null && Play(m_Animation.name); }
        public bool Play(string animation)
        {
            AnimationState s = this[animation];
            if (s == null) { Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!"); return false; }
            foreach (AnimationState other in States()) if (other != s) { other.enabled = false; other.time = 0f; }
            if (!s.enabled) s.time = 0f;
            s.enabled = true;
            return true;
        }
        public void Rewind() { foreach (AnimationState s in States()) s.time = 0f; }

        internal override void OnEnabled() { if (m_PlayAutomatically && !isPlaying) Play(); }

        internal override void OnUpdate()
        {
            foreach (AnimationState s in States().Where(s => s.enabled))
            {
                s.time += Time.deltaTime * s.speed;
                WrapMode mode = s.wrapMode == WrapMode.Default ? m_WrapMode : s.wrapMode;
                if (s.time < s.length) continue;
                if (mode == WrapMode.Loop || mode == WrapMode.PingPong) s.time %= s.length;
                else if (mode != WrapMode.ClampForever) { s.enabled = false; s.time = 0f; }
            }
        }
    }

    /// <summary>A particle system: nothing is emitted, so playing, stopping and simulating change nothing.</summary>
    public class ParticleSystem : Component
    {
        public void Play() { }
        public void Stop() { }
        public void Simulate(float t) { }
    }
}
