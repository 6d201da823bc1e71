// Stand-in for the UnityImageLoader asset: downloads an image from a URL and shows it in a UI Image.
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace UnityImageLoader
{
    public class ImageLoader
    {
        static ImageLoader instance;
        Runner runner;

        /// <summary>The hidden component that runs the downloads as coroutines.</summary>
        class Runner : MonoBehaviour
        {
        }

        public static ImageLoader GetInstance()
        {
            if (instance == null) instance = new ImageLoader();
            return instance;
        }

        /// <summary>Downloads the image; when it arrives (on the main thread) it becomes the Image's sprite, unless the Image is gone by then.</summary>
        public void Display(Image image, string url)
        {
            if (image == null || string.IsNullOrEmpty(url)) return;
            if (runner == null)
            {
                GameObject go = new GameObject("[ImageLoader]");
                Object.DontDestroyOnLoad(go);
                runner = go.AddComponent<Runner>();
            }
            runner.StartCoroutine(Load(image, url));
        }

        static IEnumerator Load(Image image, string url)
        {
            using (UnityWebRequest request = UnityWebRequestTexture.GetTexture(url))
            {
                yield return request.SendWebRequest();
                if (request.result != UnityWebRequest.Result.Success)
                {
                    Debug.LogWarning("ImageLoader: " + url + ": " + request.error);
                    yield break;
                }
                Texture2D tex = DownloadHandlerTexture.GetContent(request);
                if (image == null || tex == null) yield break;
                image.sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
            }
        }
    }
}
