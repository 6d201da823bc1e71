using UnityEngine;

namespace DG.Tweening
{
    public static class DOTweenAnimationExtensions
    {
        /// <summary>
        /// 获取当前组件是否是指定类型的子类。
        /// </summary>
        /// <param name="t"></param>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public static bool IsSameOrSubclassOf<T>(this Component t)
        {
            // Also true when T is an interface the component implements; false for a null
            // component.
            return t is T;
        }
    }
}
