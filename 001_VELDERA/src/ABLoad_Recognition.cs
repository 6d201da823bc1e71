/*
 * Instantiates a saved scene layout. LoadAB collects the distinct models that a SceneLayoutConfig
 * refers to and asks ArrangeObjectManager to load each one from local storage. If the local load
 * fails, it downloads the model from the server and then tries the local load again. On success,
 * every layout entry of that model is placed under the recognition Root. PanelManager's
 * _returnCount is read before loading and compared again in each callback, so a load that finishes
 * after the count has changed leaves the prefab in memory but creates nothing.
 */
using System.Collections.Generic;
using UnityEngine;
using common;
using VELDERA;
using UIFramework;
using System;
public class ABLoad_Recognition : MonoSingleton<ABLoad_Recognition>
{

    public void LoadAB(SceneLayoutConfig sceneLayoutConfig) {
        int current_returnCount = MonoSingleton<PanelManager>.Instance._returnCount;
        List<ModelConfig> modleList = new List<ModelConfig>();

        foreach (LayoutConfig model in sceneLayoutConfig.list) {

            // Skips a layout entry whose modelId is already collected, so a model used by five
            // entries is loaded once and CreateObject_SceneLayoutConfig then places all five.
            ModelConfig findmodel = modleList.ToArray().Find(f => f.modelId == model.config.modelId);
            if (findmodel == null && !modleList.Contains(model.config) ) {
                modleList.Add(model.config);
            }
        }

        foreach (var item in modleList) {
            Debug.Log(item.modelId);

        }

        for (int i = modleList.Count - 1; i>=0 ; i--) {
            // The copy is needed because every closure made in this loop would otherwise share i,
            // which has reached -1 by the time a deferred callback runs.
            int index = i;
            MonoSingleton<ArrangeObjectManager>.Instance.LoadABFromLocal(modleList[index],()=> {

            }, (bool loadSuccess  ) => {
                if (loadSuccess ) {
                    Debug.Log("本地加载成功");
                    if (current_returnCount == MonoSingleton<PanelManager>.Instance._returnCount)
                        CreateObject_SceneLayoutConfig(modleList[index], sceneLayoutConfig);
                    else
                        Debug.Log("本地加载成功,已存放在内存,因为退出无法实例化");
                } else {
                    Debug.Log("本地加载失败");
                    // Reached whenever LoadABFromLocal reports false; after a successful download
                    // the local load is tried again, because the download only writes the file.
                    MonoSingleton<ArrangeObjectManager>.Instance.LoadABFromServer(modleList[index], (float progress) => {

                    }, (bool downloadSuccess) => {
                        if (downloadSuccess) {
                            print("下载完成");

                            MonoSingleton<ArrangeObjectManager>.Instance.LoadABFromLocal(modleList[index], () => {

                            }, (bool loadsucces) => {
                                if (loadsucces) {
                                    if (current_returnCount == MonoSingleton<PanelManager>.Instance._returnCount)
                                        CreateObject_SceneLayoutConfig(modleList[index], sceneLayoutConfig);
                                    else
                                        Debug.Log("本地加载成功,已存放在内存,因为退出无法实例化");
                                } else {
                                    Debug.Log("下载完仍然无法加载");
                                }

                            });
                        }
                        else {
                            print("下载失败");
                        }
                    });
                }
            });
        }
    }
    private void CreateObject_SceneLayoutConfig(ModelConfig modelConfig, SceneLayoutConfig sceneLayoutConfig) {
        for (int i = 0; i < sceneLayoutConfig.list.Count; i++) {
            if (sceneLayoutConfig.list[i].config.modelId == modelConfig.modelId) {
                CreateObject(sceneLayoutConfig, i);
            }
        }
    }
    private void CreateObject(SceneLayoutConfig sceneLayoutConfig, int index) {
        // Takes the prefab from loadedModels, so the lookup throws if the model was never loaded;
        // the stored position, rotation and scale are then applied as local values.
        GameObject go = MonoSingleton<GameObjectPool>.Instance.CreateObject(sceneLayoutConfig.list[index].config.modelId, MonoSingleton<ArrangeObjectManager>.Instance.loadedModels[sceneLayoutConfig.list[index].config.modelId].gameObject,
                     MonoSingleton<RecognitionManager>.Instance.Root, Vector3.zero, Quaternion.identity);

        if (go != null) {
            // Registers the instance so ArrangeObjectManager can later save or delete it with the
            // others.
            MonoSingleton<ArrangeObjectManager>.Instance.AddVirtualObject(sceneLayoutConfig.list[index].config, go);
            //位置设置成缓存里的位置 
            go.transform.localPosition = MonoSingleton<Utils>.Instance.ChangeToVector3(sceneLayoutConfig.list[index].position);
            go.transform.localRotation = MonoSingleton<Utils>.Instance.ChangeToQuaternion(sceneLayoutConfig.list[index].rotation);
            go.transform.localScale = MonoSingleton<Utils>.Instance.ChangeToVector3(sceneLayoutConfig.list[index].scale);

        } else
            Debug.Log("模型实例化失败!!!!!!!!!!!!!!!");
    }
}
