/*
 * Lazily creates one shared instance per type T on first Instance access, without locking.
 */
namespace VELDERA
{
    /// <summary>
    /// 单例模式类
    /// </summary>
    public class Singleton<T> where T : class, new()
	{
        private static T _instance = null;
        public static T Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new T();
                }
                return _instance;
            }
        }

    }

}
