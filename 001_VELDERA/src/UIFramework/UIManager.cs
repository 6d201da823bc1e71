/*
 * Creates each panel type at most once under the scene's Canvas and caches it by MainPanelType, so
 * later requests return the same instance. A lookup either shows and reorders a cached panel, or
 * loads the prefab named after the enum value, instantiates it, caches its BasePanel and calls
 * OnEnter. Init must run first: it builds the cache and finds the Canvas, and without a Canvas
 * every lookup returns null.
 */
using System.Collections.Generic;
using UnityEngine;
using common;

namespace UIFramework
{
    public class UIManager : MonoSingleton<UIManager>
    {
        //记录场景上画布下所有的UI对象 保证单例
        //场景上有 生成新的  如果没有就生成 获得到
        public Dictionary<MainPanelType, BasePanel> dicUI;

        //画布
        public Transform UIparent;

        public override void Init()
        {
            base.Init();
            dicUI = new Dictionary<MainPanelType, BasePanel>();
            GameObject canvas = GameObject.Find("Canvas");
            // The Canvas is found by its exact object name; if none exists, UIparent stays null.
            UIparent = canvas ? canvas.transform : null;


            if (!UIparent)
            {
                Debug.LogError("未找到名为Canvas的物体,此节点为所有panel的父节点,请修改节点名或者查找字符");
            }
        }

        /// <summary>
        /// 提供唯一获得UI对象的方法 得到的UI已经显示到Canvas上了
        /// </summary>
        /// <param name="mainPanel"></param>
        /// <returns></returns>
        public BasePanel GetSingleUI(MainPanelType mainPanel)
        {
            //容错代码
            if (!UIparent)
            {
                Debug.LogError("Canvas不存在");

              
                  Debug.LogError("未找到名为Canvas的物体,此节点为所有panel的父节点,请修改节点名或者查找字符");
                

                return null;
            }
            //1 查字典

            if (dicUI.ContainsKey(mainPanel))
            {
                // A cached panel is shown again and moved to the last sibling, so Unity draws it
                // over its siblings; OnEnter is not called again.
                CanvasGroupManager.SetActive_cg(dicUI[mainPanel].canvasgroup, true, true);
                dicUI[mainPanel].transform.SetAsLastSibling();
                return dicUI[mainPanel];
            }

            //2 资源管理器加载 并显示到UI上
            GameObject panel = ResourcesManager_velmera.Load<GameObject>(mainPanel.ToString());

            if (panel == null)
            {
                Debug.LogError("请检查PanelType的名字是否有对应的预制体");
                return null;
            }
            panel = GameObject.Instantiate(panel, UIparent);

            BasePanel panelbase;
            //3 缓存 避免重复加载
            if (panel.transform.TryGetComponent<BasePanel>(out panelbase))
            {
                panelbase.mainPanelType = mainPanel;
                // The instance is renamed to the type name, replacing the clone name Unity gives
                // it.
                panel.name = mainPanel.ToString();
                dicUI.Add(mainPanel, panelbase);

                panelbase.OnEnter();

                return panelbase;
            }
            else
            {
                MonoBehaviour.print("bbbbbbbbbbbbbb");
                Debug.LogError("请检查预制体上是否添加对应的脚本,此脚本需继承自basepanel");

                return null;
            }
        }


        public void DestoryUI(BasePanel panel)
        {
            // The lookup uses the panel's mainPanelType, so the cached object for that type is
            // destroyed and removed; an uncached type does nothing, and the PanelManager stack is
            // not touched.
            if (dicUI.ContainsKey(panel.mainPanelType))
            {
                GameObject.Destroy(dicUI[panel.mainPanelType].gameObject);
                dicUI.Remove(panel.mainPanelType);
            }
        }
    }
}
