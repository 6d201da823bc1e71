// Stand-in for Unity's platform namespaces: Android runtime permissions (granted on request), and the iOS, social-platform and scene-management namespaces.
using System.Collections.Generic;

namespace UnityEngine.Android
{
    public struct Permission
    {
        /// <summary>The permissions the user has granted; the device grants each one asked for, and the Player may change the set.</summary>
        public static readonly HashSet<string> Granted = new HashSet<string>();

        public static bool HasUserAuthorizedPermission(string permission) { lock (Granted) return Granted.Contains(permission); }
        public static void RequestUserPermission(string permission) { lock (Granted) Granted.Add(permission); }
    }
}

namespace UnityEngine.iOS
{
    /// <summary>Holds the namespace, which the scripts import without using it.</summary>
    internal static class Placeholder { }
}

namespace UnityEngine.SocialPlatforms
{
    /// <summary>Holds the namespace, which the scripts import without using it.</summary>
    internal static class Placeholder { }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>Holds the namespace, which the scripts import without using it.</summary>
    internal static class Placeholder { }
}
