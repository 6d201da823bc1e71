using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace VELDERA
{
    /// <summary>
    /// 虚拟对象管理器:加载、增加、删除场景中布局的模型,并保存布局上传至后台
    /// </summary>
    public class VirtualObjectManger : Singleton<VirtualObjectManger>
    {
        /// <summary>
        /// 场景中已布局的虚拟对象,新增的对象追加在末尾
        /// </summary>
        private List<VirtualObject> virtualObjects = new List<VirtualObject>();

        private LayoutInterface _layoutInterface;

        private int _modelIndex;

        /// <summary>
        /// 新增模型的序号,用于生成唯一标识
        /// </summary>
        private int modelIndex
        {
            get { return _modelIndex++; }
        }

        private Transform _root;

        /// <summary>
        /// 所有虚拟对象的父节点,首次使用时创建;退出布局时隐藏,收到定位后显示
        /// </summary>
        public Transform Root
        {
            get
            {
                if (_root == null)
                {
                    GameObject go = new GameObject();
                    go.name = "Root";
                    _root = go.transform;
                    _root.position = Vector3.zero;
                    _root.rotation = Quaternion.identity;
                    _root.localScale = Vector3.one;
                }
                return _root;
            }
        }

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="layoutInterface"></param>
        public void Init(LayoutInterface layoutInterface)
        {
            _layoutInterface = layoutInterface;
        }

        /// <summary>
        /// 根据识别结果更新Root位置
        /// </summary>
        /// <param name="matrix"></param>
        /// <param name="oldMat"></param>
        public void UpdateCameraTransform(Matrix4x4 matrix, Matrix4x4 oldMat)
        {
            if (!Root.gameObject.activeInHierarchy)
            {
                Root.gameObject.SetActive(true);
            }

            //摄像机位置转换
            Matrix4x4 inverseMatrix = matrix.inverse;
            Vector3 worldPosition = Utils.Instance.ExtractTranslationFromMatrix(ref matrix);
            Debug.Log("摄像机在点云空间下的位置:" + worldPosition);

            Vector3 camerForword = Vector3.forward;
            Vector3 camerUpward = Vector3.up;

            Vector3 toOrigin = Vector3.Normalize(Vector3.zero - worldPosition);
            float dis = Vector3.Distance(Vector3.zero, worldPosition);
            Vector3 worldForwd = inverseMatrix * toOrigin;
            Vector3 rootForward = inverseMatrix * camerForword;
            Vector3 rootUp = inverseMatrix * camerUpward;

            Vector3 V_pos = worldForwd * dis;

            Vector4 worldPostion4 = new Vector4(V_pos.x, V_pos.y, V_pos.z, 1);
            Root.position = (Vector3)(oldMat * worldPostion4);
            Debug.Log("摄像机在换算到unity空间下的位置:" + worldPostion4 + "______" + Root.transform.localPosition);

            Root.localRotation = Quaternion.LookRotation(oldMat * rootForward, oldMat * rootUp);
        }

        /// <summary>
        /// 加载场景布局中的所有模型
        /// </summary>
        /// <param name="sceneLayoutConfig"></param>
        public void LoadAllVirtualObject(SceneLayoutConfig sceneLayoutConfig)
        {
            if (sceneLayoutConfig == null || sceneLayoutConfig.list == null)
            {
                Debug.Log("场景布局为空");
                return;
            }

            for (int i = 0; i < sceneLayoutConfig.list.Count; i++)
            {
                LayoutConfig layoutConfig = sceneLayoutConfig.list[i];
                if (layoutConfig == null || layoutConfig.config == null)
                {
                    continue;
                }

                Singleton<ResourceManager>.Instance.LoadSceneLayoutModel(layoutConfig.config, (GameObject go) =>
                {
                    if (go == null)
                    {
                        Debug.LogErrorFormat("模型加载失败 modelId = {0}", layoutConfig.config.modelId);
                        return;
                    }

                    //按保存时相对Root的位置摆放
                    go.transform.SetParent(Root, false);
                    if (layoutConfig.position != null)
                    {
                        go.transform.localPosition = Utils.Instance.ChangeToVector3(layoutConfig.position);
                    }
                    if (layoutConfig.rotation != null)
                    {
                        go.transform.localRotation = Utils.Instance.ChangeToQuaternion(layoutConfig.rotation);
                    }
                    if (layoutConfig.scale != null)
                    {
                        go.transform.localScale = Utils.Instance.ChangeToVector3(layoutConfig.scale);
                    }
                    if (layoutConfig.config.modelType != ModelType.UnityAB)
                    {
                        AddBoxCollider(go);
                    }

                    VirtualObject virtualObject = new VirtualObject();
                    virtualObject.ID = string.IsNullOrEmpty(layoutConfig.id) ? layoutConfig.config.modelId + "_" + modelIndex : layoutConfig.id;
                    virtualObject.gameObject = go;
                    virtualObject.config = layoutConfig.config;
                    virtualObjects.Add(virtualObject);
                });
            }
        }

        /// <summary>
        /// 增加模型:加载完成后放在摄像机前方,记录到列表末尾,再回调
        /// </summary>
        /// <param name="config"></param>
        /// <param name="callBack"></param>
        public void AddVirtualObject(ModelConfig config, Action<GameObject> callBack)
        {
            Singleton<ResourceManager>.Instance.LoadSceneLayoutModel(config, (GameObject go) =>
            {
                if (go == null)
                {
                    Debug.LogErrorFormat("模型加载失败 modelId = {0}", config.modelId);
                    return;
                }

                //放在摄像机前方1米
                Vector3 createObjectPos = Root.position;
                Camera camera = Camera.main;
                if (camera != null)
                {
                    createObjectPos = camera.transform.position + camera.transform.forward;
                }
                go.transform.SetParent(Root, false);
                go.transform.position = createObjectPos;
                go.transform.rotation = Quaternion.identity;
                if (config.modelType != ModelType.UnityAB)
                {
                    AddBoxCollider(go);
                }

                VirtualObject virtualObject = new VirtualObject();
                virtualObject.ID = config.modelId + "_" + modelIndex;
                virtualObject.gameObject = go;
                virtualObject.config = config;
                virtualObjects.Add(virtualObject);

                callBack?.Invoke(go);

                //回调中已自行记录同一物体时(撤销删除),只保留回调追加的那条,仍在列表末尾
                VirtualObject other = virtualObjects.FindLast((VirtualObject vo) => vo != virtualObject && vo.gameObject == go);
                if (other != null)
                {
                    virtualObjects.Remove(virtualObject);
                    if (string.IsNullOrEmpty(other.ID))
                    {
                        other.ID = virtualObject.ID;
                    }
                }
            });
        }

        /// <summary>
        /// 删除模型
        /// </summary>
        /// <param name="gameObject"></param>
        /// <param name="isDestroy">true:销毁物体 false:仅隐藏</param>
        public void DeleteVirtualObject(GameObject gameObject, bool isDestroy)
        {
            for (int i = virtualObjects.Count - 1; i >= 0; i--)
            {
                if (virtualObjects[i].gameObject == gameObject)
                {
                    virtualObjects.RemoveAt(i);
                    if (gameObject != null)
                    {
                        if (isDestroy)
                        {
                            UnityEngine.Object.Destroy(gameObject);
                        }
                        else
                        {
                            gameObject.SetActive(false);
                        }
                    }
                    return;
                }
            }
            Debug.Log("当前物体不在列表中");
        }

        /// <summary>
        /// 重置场景布局:销毁所有模型并清空列表
        /// </summary>
        public void ResetSceneLayoutConfig()
        {
            for (int i = virtualObjects.Count - 1; i >= 0; i--)
            {
                GameObject go = virtualObjects[i].gameObject;
                if (go != null)
                {
                    UnityEngine.Object.Destroy(go);
                }
            }
            virtualObjects.Clear();
        }

        /// <summary>
        /// 保存当前场景布局设置并上传至后台
        /// </summary>
        /// <param name="activityId"></param>
        /// <param name="mapId"></param>
        /// <param name="name"></param>
        /// <param name="callBack"></param>
        public void SaveSceneLayoutConfig(string activityId, string mapId, string name, Action<bool> callBack)
        {
            SceneLayoutConfig sceneLayoutConfig = new SceneLayoutConfig();
            sceneLayoutConfig.list = new List<LayoutConfig>();
            for (int i = 0; i < virtualObjects.Count; i++)
            {
                VirtualObject virtualObject = virtualObjects[i];
                if (virtualObject.gameObject == null)
                {
                    continue;
                }
                Transform t = virtualObject.gameObject.transform;
                LayoutConfig layoutConfig = new LayoutConfig();
                layoutConfig.id = virtualObject.ID;
                layoutConfig.config = virtualObject.config;
                layoutConfig.position = Utils.Instance.ChangeToMVector3(t.localPosition);
                layoutConfig.rotation = Utils.Instance.ChangeToMQuaternion(t.localRotation);
                layoutConfig.scale = Utils.Instance.ChangeToMVector3(t.localScale);
                sceneLayoutConfig.list.Add(layoutConfig);
            }

            string sceneConfigJson = JsonConvert.SerializeObject(sceneLayoutConfig);
            Debug.Log(sceneConfigJson);

            //上传至后台
            NetWorkManager.Instance.UploadStudioModel(activityId, mapId, name, sceneConfigJson, (bool b) =>
            {
                callBack?.Invoke(b);
            });
        }

        /// <summary>
        /// 获取场景中的虚拟对象列表
        /// </summary>
        /// <returns></returns>
        public List<VirtualObject> GetVirtualObjects()
        {
            return virtualObjects;
        }

        /// <summary>
        /// 按模型所有Renderer的包围盒添加BoxCollider(本地坐标)
        /// </summary>
        /// <param name="go"></param>
        public void AddBoxCollider(GameObject go)
        {
            Renderer[] renderers = go.GetComponentsInChildren<Renderer>();
            Transform t = go.transform;
            bool hasBounds = false;
            Bounds localBounds = new Bounds(Vector3.zero, Vector3.zero);
            for (int i = 0; i < renderers.Length; i++)
            {
                Bounds b = renderers[i].bounds;
                Vector3 min = b.min;
                Vector3 max = b.max;
                for (int c = 0; c < 8; c++)
                {
                    Vector3 corner = new Vector3((c & 1) == 0 ? min.x : max.x, (c & 2) == 0 ? min.y : max.y, (c & 4) == 0 ? min.z : max.z);
                    Vector3 local = t.InverseTransformPoint(corner);
                    if (!hasBounds)
                    {
                        localBounds = new Bounds(local, Vector3.zero);
                        hasBounds = true;
                    }
                    else
                    {
                        localBounds.Encapsulate(local);
                    }
                }
            }

            BoxCollider boxCollider = go.GetComponent<BoxCollider>();
            if (boxCollider == null)
            {
                boxCollider = go.AddComponent<BoxCollider>();
            }
            if (hasBounds)
            {
                boxCollider.center = localBounds.center;
                boxCollider.size = localBounds.size;
            }
        }
    }
}
