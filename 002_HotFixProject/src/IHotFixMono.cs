/*
 * Declares the four lifecycle callbacks a hot-fix behaviour provides.
 */
using UnityEngine;

namespace HotFix_Project
{
    interface IHotFixMono
    {
        void Awake();
        void Start();
        void Update();
        void OnDestroy();
    }
}
