/*
 * Downloads a URL to a file with BestHTTP, writing each received fragment into a FileStream and
 * reporting percent progress and a finishing code through the caller's delegates.
 * DownloadFile_Progress stores the caller's two delegates in fields and passes its own private
 * handlers to downLoadFile, which forwards progress and, when the request finishes, closes the
 * file and turns the response into a string code. The last request sent is cached so Abort can
 * reach it, and a second download on the same instance replaces both stored delegates and that
 * cache.
 */
using System;
using System.IO;
using BestHTTP;
using UnityEngine;

public class DownLoad_progress
{


    DelegateDownLoadFile delegateDownLoadFile;
    OnDownloadProgressDelegate delegateDownLoadFile_progress;
    /// <param name="url">下载链接</param>
    /// <param name="path">保存路径</param>
    /// <param name="onDownloadProgressDelegate">进度实时时间</param>
    /// <param name="delegateDownLoadFile">完成回调</param>
    public void DownloadFile_Progress(string url, string path, OnDownloadProgressDelegate onDownloadProgressDelegate, DelegateDownLoadFile delegateDownLoadFile)
    {


        Debug.Log("start DownloadFile_Progress");

        this.delegateDownLoadFile = delegateDownLoadFile;
        delegateDownLoadFile_progress = onDownloadProgressDelegate;

        // The private handlers are passed rather than the caller's delegates so the finished
        // response can be reduced to a string code first.
        downLoadFile(url, path, DownloadFileEvent_Progress, DownloadFileEvent);
    }

    void DownloadFileEvent_Progress(float progress)
    {
        delegateDownLoadFile_progress(progress);
        

    }
    void DownloadFileEvent(HTTPRequest originalRequest, HTTPResponse response)
    {
        
        if (response == null)
        {
            // With no response at all, the fixed code "1001" is reported in place of an HTTP
            // status.
            delegateDownLoadFile("1001");

            return;
        }
        if (response.IsSuccess)
        {
            // Success and failure both report only the status code as a string, so the caller must
            // tell them apart by its value.
            delegateDownLoadFile(response.StatusCode.ToString());
        }
        else
        {
            delegateDownLoadFile(response.StatusCode.ToString());

            return;



        }
    }

    public delegate void DelegateDownLoadFile(string code);

    /// <summary>
    /// 当前请求对象缓存
    /// </summary>
    private HTTPRequest requestCache = null;

    public delegate void OnDownloadProgressDelegate(float progress);
    //封装的http下载文件

    public delegate void OnRequestFinishedDelegate(HTTPRequest originalRequest, HTTPResponse response);

    /// <summary>
    /// 下载
    /// </summary>
    /// <param name="urlPath">要下载文件的软件地址</param>
    /// <param name="fileSavePath"></param>
    /// <param name="callBack"></param>
    public void downLoadFile(string urlPath, string fileSavePath, OnDownloadProgressDelegate progressCallback, OnRequestFinishedDelegate callBack)
    {
        if (string.IsNullOrEmpty(urlPath)) return;
        if (string.IsNullOrEmpty(fileSavePath))
        {
            Debug.LogWarning("检查地址是否存在:" + fileSavePath);

            return;
        }
        if (callBack == null)
        {
            return;
        }
        // FileMode.Create makes the file or truncates an existing one before the request is even
        // sent.
        FileStream fs = new FileStream(fileSavePath, FileMode.Create);
        var request = new HTTPRequest(new Uri(urlPath), (req, resp) =>
        {

            Debug.Log("download finish");
            // The stream is closed before callBack runs, so the caller's finish handler sees the
            // completed file.
            fs.Close();
            fs.Dispose();
            callBack(req, resp);
        });
        request.OnStreamingData = (requests, response, dataFragment, length) =>
        {
            //下载回调数据
            fs.Write(dataFragment, 0, length);
            return false;
        };

        //下载进度回调
        if (progressCallback != null)
        {
            // Progress is a percentage from 0 to 100, not a fraction: 512 of 2048 bytes gives 0.25
            // × 100 = 25.
            request.OnDownloadProgress = ((requests, downloaded, length) =>
            {
                //计算方式，将已下载 除以 总大小 乘以100
                progressCallback(((float)downloaded / (float)length) * 100);
            });
        }

        //记录当前的请求
        requestCache = request;
        //发送请求
        request.Send();
    }

    public void Abort()
    {
        requestCache.Abort();
    }
}
