/*
 * Stores a string or int in PlayerPrefs and names the keys in use. Each call deletes any old
 * entry, writes the value and saves to disk at once.
 */
using UnityEngine;

public static class PlayerPrefsHelper
{
    public const string ip = "ip";
    public const string point = "point";
    public const string userName = "userName";
    public const string password = "password";

    /// <summary>
    /// The value is the receiver and the key the argument, for example
    /// name.PlayerPrefs_Set(PlayerPrefsHelper.userName).
    /// </summary>
    public static void PlayerPrefs_Set(this string value, string key)
    {
        if (PlayerPrefs.HasKey(key))
        {
            PlayerPrefs.DeleteKey(key);
        }
        PlayerPrefs.SetString(key, value);
        PlayerPrefs.Save();
    }

    public static void PlayerPrefs_Set(this int value, string key)
    {
        if (PlayerPrefs.HasKey(key))
        {
            PlayerPrefs.DeleteKey(key);
        }
        PlayerPrefs.SetInt(key, value);
        PlayerPrefs.Save();
    }
}
