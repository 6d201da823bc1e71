// Stand-in for Unity's Component, Behaviour and MonoBehaviour: the lifecycle, coroutines and Invoke.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        GameObject owner;

        internal void Attach(GameObject go) { owner = go; }

        public GameObject gameObject { get { return owner; } }
        public Transform transform { get { return owner == null ? null : owner.transform; } }
        public override string name { get { return owner == null ? base.name : owner.name; } set { if (owner != null) owner.name = value; } }
        public string tag { get { return owner.tag; } set { owner.tag = value; } }

        public bool CompareTag(string t) { return owner.CompareTag(t); }
        public T GetComponent<T>() { return owner.GetComponent<T>(); }
        public bool TryGetComponent<T>(out T component) { return owner.TryGetComponent(out component); }
        public T[] GetComponents<T>() { return owner.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return owner.GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive) { return owner.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>() { return owner.GetComponentsInChildren<T>(false); }
        public void SendMessage(string methodName) { owner.SendMessage(methodName); }

        internal override void DestroyNow()
        {
            if (destroyed) return;
            // Destroying a Transform here destroys its whole GameObject; Unity instead refuses to
            // destroy a Transform, logs an error and leaves both in place.
            if (this is Transform) { owner.DestroyNow(); return; }
            if (this is Behaviour b) b.Destroyed(owner.activeInHierarchy);
            owner.RemoveComponent(this);
            destroyed = true;
        }
    }

    public class Behaviour : Component
    {
        [SerializeField] bool isEnabled = true;
        internal bool awoken;
        internal bool started;
        internal bool enabledCalled;

        public bool enabled
        {
            get { return isEnabled; }
            set
            {
                if (isEnabled == value) return;
                isEnabled = value;
                if (gameObject == null || gameObject.isAsset || !gameObject.activeInHierarchy) return;
                if (value) { if (!awoken) Wake(); else Enable(); }
                else Disable();
            }
        }
        public bool isActiveAndEnabled { get { return isEnabled && gameObject != null && gameObject.activeInHierarchy; } }

        internal void HierarchyActivationChanged(bool active)
        {
            if (active)
            {
                if (!awoken) Wake();
                else if (isEnabled) Enable();
            }
            else if (isEnabled && enabledCalled) Disable();
        }

        void Wake()
        {
            awoken = true;
            EngineLoop.Register(this);
            OnAwake();
            if (isEnabled && !destroyed && gameObject.activeInHierarchy) Enable();
        }

        void Enable() { enabledCalled = true; OnEnabled(); }
        void Disable() { enabledCalled = false; OnDisabled(); }

        internal void Destroyed(bool wasActive)
        {
            if (wasActive && isEnabled && enabledCalled) Disable();
            if (awoken) OnDestroyed();
            EngineLoop.Unregister(this);
        }

        internal virtual void OnAwake() { }
        internal virtual void OnEnabled() { }
        internal virtual void OnDisabled() { }
        internal virtual void OnDestroyed() { }
        internal virtual void OnStart() { }
        internal virtual void OnUpdate() { }
        internal virtual void OnLateUpdate() { }
        internal virtual void OnGUICall() { }
    }

    public class MonoBehaviour : Behaviour
    {
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();

        internal override void OnAwake() { Messages.Call(this, "Awake"); }
        internal override void OnEnabled() { Messages.Call(this, "OnEnable"); }
        internal override void OnDisabled()
        {
            if (!gameObject.activeInHierarchy) StopAllCoroutines();
            Messages.Call(this, "OnDisable");
        }
        internal override void OnDestroyed() { CancelInvoke(); StopAllCoroutines(); Messages.Call(this, "OnDestroy"); }
        internal override void OnStart() { Messages.Call(this, "Start"); }
        internal override void OnUpdate() { Messages.Call(this, "Update"); }
        internal override void OnLateUpdate() { Messages.Call(this, "LateUpdate"); }
        internal override void OnGUICall() { Messages.Call(this, "OnGUI"); }

        public static void print(object message) { Debug.Log(message); }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine(this, routine);
            coroutines.Add(c);
            c.Step();
            return c;
        }
        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.Stop(); }
        public void StopCoroutine(IEnumerator routine)
        {
            foreach (Coroutine c in coroutines.ToArray()) if (c.root == routine) c.Stop();
        }
        public void StopAllCoroutines()
        {
            foreach (Coroutine c in coroutines.ToArray()) c.Stop();
        }

        class Invocation { public EngineLoop.Timer timer; }
        readonly List<Invocation> invokes = new List<Invocation>();

        public void Invoke(string methodName, float time) { InvokeRepeating(methodName, time, -1f); }
        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            Invocation entry = new Invocation();
            Action call = null;
            call = () =>
            {
                if (this == null) return;
                if (repeatRate > 0f) entry.timer = EngineLoop.Schedule(Time.time + repeatRate, call);
                else invokes.Remove(entry);
                Messages.Call(this, methodName);
            };
            entry.timer = EngineLoop.Schedule(Time.time + time, call);
            invokes.Add(entry);
        }
        public void CancelInvoke() { CancelWhere(i => true); }
        void CancelWhere(Predicate<Invocation> match)
        {
            foreach (Invocation i in invokes) if (match(i)) i.timer.cancelled = true;
            invokes.RemoveAll(match);
        }
    }
}
