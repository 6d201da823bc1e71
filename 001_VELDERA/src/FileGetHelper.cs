/*
 * Reads text files through a WWW request that blocks until it finishes, and parses JSON with
 * Unity's JsonUtility.
 */
using UnityEngine;
using DG;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Networking;
using System;
using TriLibCore.Utils;
using Object = System.Object;

public static class FileGetHelper
{
    /// <summary>
    /// 配置文件(自测用)
    /// </summary>
    /// <param name="fileName"></param>
    /// <returns></returns>
    public static string GetConfigFile(string fileName)
    {
        string path = "file://" + Application.dataPath + "/StreamingAssets/" + fileName;
        using WWW w = new WWW(path);
        // Returns only once isDone is true, holding the calling thread until then.
        while (true)
        {
            if (w.isDone)
                return w.text;
        }
    }


    public static string GetPersistentDataPath(string fileName)
    {
        // fileName is appended with no separator, so it must bring its own leading slash.
        string path = "file://" + Application.persistentDataPath + fileName;
        using WWW w = new WWW(path);
        while (true)
        {
            if (w.isDone)
                return w.text;
        }
    }


    public static T GetJson<T>(string text) where T : class
    {
        // T must be a class, and its fields are filled from matching JSON keys.
        return JsonUtility.FromJson<T>(text);
    }
}
