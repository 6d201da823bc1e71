using UnityEngine;

namespace common {
    /// <summary>
    /// 单例模式类
    /// </summary>
    public class MonoSingleton<T> : MonoBehaviour where T : MonoSingleton<T>
    {
        private static T instance;
        private bool initialized;
        public static T Instance
        {
            get
            {
                if (instance == null) instance = FindObjectOfType<T>() ?? new GameObject(typeof(T).Name).AddComponent<T>();
                if (!instance.initialized) { instance.initialized = true; instance.Init(); }
                return instance;
            }
            private set { instance = value; }
        }
        public virtual void Init() { }
        /// <summary>
        /// The first instance to wake becomes Instance and survives scene loads. Before that, Instance
        /// finds the object in the scene or makes one, and Init runs once per instance.
        /// </summary>
        protected void Awake()
        {
            if (instance == null || instance == this)
            {
                Instance = (T)this;
                DontDestroyOnLoad(gameObject);
            }
            else
            {
                // A later duplicate destroys its whole GameObject, not just this component.
                Destroy(gameObject);
            }
        }


    }
}
