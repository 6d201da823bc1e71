// Stand-in for the TriLib model importer: no real model importer is available here, so a loaded file becomes a plain object named after it.
using System;
using System.IO;
using UnityEngine;

namespace TriLibCore
{
    /// <summary>How a model is imported; the stand-in has no settings.</summary>
    public class AssetLoaderOptions
    {
    }

    /// <summary>What a load produced, handed to the callbacks.</summary>
    public class AssetLoaderContext
    {
        /// <summary>The root object of the loaded model.</summary>
        public GameObject RootGameObject;

        /// <summary>The root object's transform.</summary>
        public Transform RootBone { get { return RootGameObject == null ? null : RootGameObject.transform; } }
    }

    /// <summary>An error that happened while loading a model.</summary>
    public interface IContextualizedError
    {
        Exception GetInnerException();
    }

    public class ContextualizedError : Exception, IContextualizedError
    {
        public ContextualizedError(Exception innerException) : base(innerException.Message, innerException)
        {
        }

        public Exception GetInnerException() { return InnerException; }
    }

    public static class AssetLoader
    {
        public static AssetLoaderOptions CreateDefaultLoaderOptions()
        {
            return new AssetLoaderOptions();
        }

        /// <summary>
        /// "Loads" a model file: on the next frame, if the file exists, makes a GameObject named after it (a MeshFilter,
        /// a MeshRenderer and a BoxCollider), under wrapperGameObject if given, then reports progress 1, onLoad and
        /// onMaterialsLoad; otherwise reports onError.
        /// </summary>
        public static AssetLoaderContext LoadModelFromFile(string path, Action<AssetLoaderContext> onLoad = null, Action<AssetLoaderContext> onMaterialsLoad = null,
            Action<AssetLoaderContext, float> onProgress = null, Action<IContextualizedError> onError = null, GameObject wrapperGameObject = null,
            AssetLoaderOptions assetLoaderOptions = null)
        {
            AssetLoaderContext context = new AssetLoaderContext();
            EngineLoop.Post(() =>
            {
                if (string.IsNullOrEmpty(path) || !File.Exists(path))
                {
                    IContextualizedError error = new ContextualizedError(new FileNotFoundException("Model file not found: " + path, path));
                    if (onError != null) onError(error);
                    else Debug.LogError(error.GetInnerException().Message);
                    return;
                }
                GameObject root = new GameObject(Path.GetFileNameWithoutExtension(path));
                root.AddComponent<MeshFilter>();
                root.AddComponent<MeshRenderer>();
                root.AddComponent<BoxCollider>();
                if (wrapperGameObject != null) root.transform.SetParent(wrapperGameObject.transform, false);
                context.RootGameObject = root;
                onProgress?.Invoke(context, 1f);
                onLoad?.Invoke(context);
                onMaterialsLoad?.Invoke(context);
            });
            return context;
        }
    }
}

namespace TriLibCore.Utils
{
    internal static class NamespaceMarker
    {
    }
}

namespace TriLibCore.Samples
{
    internal static class NamespaceMarker
    {
    }
}
