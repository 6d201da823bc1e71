using UnityEngine;

namespace HotFix_Project
{
    /// <summary>
    /// The base of the hot-fix scripts. HotFixClass pushes in the model's GameObject and Transform,
    /// and forwards the lifecycle calls.
    /// </summary>
    public class HotFixMono : IHotFixMono
    {
        public GameObject _gameObject;
        public Transform _transform;

        public GameObject gameObject { get { return _gameObject; } }
        public Transform transform { get { return _transform; } }

        public virtual void Awake() { }
        public virtual void Start() { }
        public virtual void Update() { }
        public virtual void OnDestroy() { }
    }
}
