// Stand-in for the ZipUtility helper script: unpacks a zip file with SharpZipLib and reports each entry to a callback.
using System;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;
using UnityEngine;

public static class ZipUtility
{
    /// <summary>Told about each entry before and after it is written, and about the end of the unpacking.</summary>
    public abstract class UnzipCallback
    {
        /// <summary>Return false to skip the entry.</summary>
        public virtual bool OnPreUnzip(ZipEntry _entry) { return true; }
        public virtual void OnPostUnzip(ZipEntry _entry) { }
        public virtual void OnFinished(bool _result) { }
    }

    /// <summary>
    /// Extracts every entry of the zip file under outputPath, creating the folders it needs.
    /// Returns true on success; on failure calls OnFinished(false) and returns false.
    /// </summary>
    public static bool UnzipFile(string _filePathName, string _outputPath, string _password = null, UnzipCallback _unzipCallback = null)
    {
        if (string.IsNullOrEmpty(_filePathName) || string.IsNullOrEmpty(_outputPath))
        {
            _unzipCallback?.OnFinished(false);
            return false;
        }
        try
        {
            using (Stream input = File.OpenRead(_filePathName))
            using (ZipInputStream zip = new ZipInputStream(input))
            {
                if (!string.IsNullOrEmpty(_password)) zip.Password = _password;
                Directory.CreateDirectory(_outputPath);
                byte[] buffer = new byte[4096];
                ZipEntry entry;
                while ((entry = zip.GetNextEntry()) != null)
                {
                    if (string.IsNullOrEmpty(entry.Name)) continue;
                    if (_unzipCallback != null && !_unzipCallback.OnPreUnzip(entry)) continue;

                    string path = Path.Combine(_outputPath, entry.Name);
                    if (entry.IsDirectory)
                    {
                        Directory.CreateDirectory(path);
                        _unzipCallback?.OnPostUnzip(entry);
                        continue;
                    }
                    string folder = Path.GetDirectoryName(path);
                    if (!string.IsNullOrEmpty(folder)) Directory.CreateDirectory(folder);
                    using (FileStream output = File.Create(path))
                    {
                        int read;
                        while ((read = zip.Read(buffer, 0, buffer.Length)) > 0) output.Write(buffer, 0, read);
                    }
                    _unzipCallback?.OnPostUnzip(entry);
                }
            }
        }
        catch (Exception ex)
        {
            Debug.LogError("[ZipUtility.UnzipFile]: " + ex);
            _unzipCallback?.OnFinished(false);
            return false;
        }
        _unzipCallback?.OnFinished(true);
        return true;
    }
}
