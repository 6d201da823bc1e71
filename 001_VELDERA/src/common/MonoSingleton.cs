using UnityEngine;

namespace common {
    /// <summary>
    /// 单例模式类
    /// </summary>
    public class MonoSingleton<T> : MonoBehaviour where T : MonoSingleton<T>
    {
        public static T Instance { get; private set; }
        /// <summary>
        /// The first instance to wake becomes Instance and survives scene loads. Instance stays
        /// null until then. A subclass declaring its own Awake hides this one.
        /// </summary>
        protected void Awake()
        {
            if (Instance == null)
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
