/*
 * Keeps panels in a stack so the newest one is on top: pushing suspends the current top with
 * OnExit(false) and enters the new panel, and popping exits the top and resumes the one beneath.
 * Panel instances come from UIManager, which caches them by type. Init must run before any push or
 * pop, since it creates the stack.
 */
using System.Collections.Generic;
using UnityEngine;
using common;

namespace UIFramework
{
    public class PanelManager : MonoSingleton<PanelManager>
    {
        /// <summary>
        /// Counts every Pop call, including calls made while the stack is empty.
        /// </summary>
        public int _returnCount = 0;

        //面板集合 使用栈 先进后出
        private Stack<BasePanel> stackPanel;

        public override void Init()
        {
            //实例化集合
            stackPanel = new Stack<BasePanel>();
        }

        /// <summary>
        /// 弹入新的面板
        /// </summary>
        public void Push(MainPanelType paneltype)
        {
            //弹入面板的时候 应该让当前面板暂停但不关闭
            if (stackPanel.Count > 0)
            {
                //只调用onexit即可

                //获得栈顶对象
                BasePanel panel = stackPanel.Peek();
                // The top panel is paused, not closed; if its own type is then pushed, UIManager
                // returns the cached instance and that one panel object fills two stack slots.
                panel.OnExit(false);
            }

            //获得到来的面板
            BasePanel newpanel = common.MonoSingleton<UIManager>.Instance.GetSingleUI(paneltype);
            // A null panel is not pushed; the previous top, already exited, resumes.
            if (newpanel)
            {
                //压入新面板
                stackPanel.Push(newpanel);
                //执行进入确定事件
                newpanel.OnInit();
            }
            else
            {
                Debug.LogError("未找到BasePanel脚本,请检查panel预制体上是否挂载脚本");
                if (stackPanel.Count > 0)
                    stackPanel.Peek().OnResume();
            }
        }

        /// <summary>
        /// 弹出顶部面板 
        /// 一般已经考虑添加了返回键 所以对面板做一个退出处理
        /// </summary>
        public void Pop()
        {
            _returnCount++;


            //栈内有面板的情况下才做处理
            if (stackPanel.Count > 0)
            {
                stackPanel.Peek().OnExit(false);
                stackPanel.Pop();
            }

            // After the top is removed, the panel now exposed is resumed; on an empty stack
            // nothing happens.
            if (stackPanel.Count > 0)
                stackPanel.Peek().OnResume();
        }

        /// <summary>
        /// 弹出所有界面
        /// </summary>
        public void PopAll()
        {
            while (stackPanel.Count > 0)
            {
                // Each panel is removed from the stack first and then exited, with no OnResume, so
                // the stack always ends empty.
                stackPanel.Pop().OnExit(false);
            }
        }
    }
}
