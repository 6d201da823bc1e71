/*
 * Requests camera permission, previews the first camera device on one RawImage, and lets buttons
 * start and stop it. Save copies the current frame, turns it with rotatePic then verticalFlipPic,
 * shows the result on a second RawImage and writes it as a numbered PNG under the persistent data
 * path.
 */
using System.Collections;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class OpenCamera : MonoBehaviour
{
    public int ID = 0;
    public RawImage rawImage;
    public RawImage rawImage2;
    public Button openBtn;
    public Button closeBtn;
    WebCamTexture webCamTexture;

    private void Start()
    {
        //开启摄像头权限
        StartCoroutine(CallWebCam());
        openBtn.onClick.AddListener(OpenWebCam);
        closeBtn.onClick.AddListener(closeWebCam);
    }

    IEnumerator CallWebCam()
    {
        yield return Application.RequestUserAuthorization(UserAuthorization.WebCam);
        if (Application.HasUserAuthorization(UserAuthorization.WebCam))
        {
            // Asks for 2000 by 2000 at 30 frames per second; the device may return a different
            // size.
            webCamTexture = new WebCamTexture(2000, 2000, 30);
            //获取设备名
            WebCamDevice[] webCamDevices = WebCamTexture.devices;
            // Picks the first listed device. Nothing plays until the open button calls OpenWebCam.
            webCamTexture.deviceName = webCamDevices[0].name;
            rawImage.texture = webCamTexture;

        }
    }
    void OpenWebCam()
    {
        if (webCamTexture != null) webCamTexture.Play();
    }

    void closeWebCam()
    {
        if (webCamTexture != null) webCamTexture.Stop();
    }

    public void Save()
    {
        if (webCamTexture == null) return;
        // ID is incremented before writing, so with the default of 0 the first file is 1.png.
        ID++;
        int width = webCamTexture.width;
        int height = webCamTexture.height;
        Texture2D texture2D = new Texture2D(webCamTexture.width, webCamTexture.height, TextureFormat.ARGB32, true);
        texture2D.SetPixels(webCamTexture.GetPixels(0, 0, webCamTexture.width, webCamTexture.height));
        texture2D.Apply();
        // Transpose then row flip turn the frame a quarter turn clockwise in y-up pixel
        // coordinates. In a 3 by 2 frame, pixel (0,0) ends at (0,2).
        texture2D = rotatePic(texture2D);
        texture2D = verticalFlipPic(texture2D);
        Debug.Log(rawImage.texture);
        rawImage2.texture = texture2D;
        Debug.Log(rawImage2.texture);
        rawImage2.SetNativeSize();
        byte[] bytes = texture2D.EncodeToPNG();
        Debug.Log(bytes.ToString());
        // A file with the same ID is overwritten.
        File.WriteAllBytes(Application.persistentDataPath + "/" + ID + ".png", bytes);
    }

    Texture2D verticalFlipPic(Texture2D texture2d)
    {
        int width = texture2d.width;
        int height = texture2d.height;
        Texture2D tmp_Texture2D = new Texture2D(width, height);
        //反转图片
        for (int i = 0; i < height; i++)
        {
            // Row i takes source row height - i - 1; with height 4, row 0 gets row 3.
            tmp_Texture2D.SetPixels(0, i, width, 1, texture2d.GetPixels(0, height - i - 1, width, 1));
        }

        tmp_Texture2D.Apply();
        // The input texture is destroyed here, so callers must use only the returned texture.
        Destroy(texture2d);
        return tmp_Texture2D;
    }

    Texture2D rotatePic(Texture2D texture2d)
    {
        int width = texture2d.width;
        int height = texture2d.height;
        Texture2D tmp_Texture2D = new Texture2D(height, width);
        for (int i = 0; i < width; i++)
        {
            for (int j = 0; j < height; j++)
            {
                // Swaps x and y, so a width by height source becomes height by width.
                tmp_Texture2D.SetPixel(j, i, texture2d.GetPixel(i, j));
            }
        }
        tmp_Texture2D.Apply();
        Destroy(texture2d);
        return tmp_Texture2D;
    }
}
