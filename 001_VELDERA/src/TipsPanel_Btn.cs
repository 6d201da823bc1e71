/*
 * Shows pooled tip panels with one button, two buttons, or two buttons plus an input, and defines
 * a dictionary keyed by two keys. Each tip method takes a panel from GameObjectUIPool under
 * UIManager's UI parent, writes the message into the child Text_Content, and wires Btn_Confirm
 * and, where used, Btn_Cancle. Each button handler returns the panel to the pool before any
 * callback runs. The panel is then moved last among its siblings. The two-key dictionary stores an
 * inner dictionary per first key.
 */
using System;
using System.Collections.Generic;
using common;
using UIFramework;
using UnityEngine;
using UnityEngine.UI;
    /// <summary>
    /// tips面板上带有按钮的面板
    /// </summary>
    public class TipsPanel_Btn:MonoSingleton<TipsPanel_Btn>
    {
        #region 不带交互的tips弹框
        /// <summary>
        /// The enum value's ToString is passed as both of the first two pool arguments, so enum
        /// member names must match the panel names the pool loads; onlyOne is forwarded to the pool
        /// unchanged.
        /// </summary>
        public void CreateTip_OneBtn(string textcontent, TipsPanelType_OneBtn tipsPanelType_OneBtn = TipsPanelType_OneBtn.TipPanel_OneBtn1, bool onlyOne = true) 
        {
            CanvasGroup tip = GameObjectUIPool.Instance.CreateUIObject(tipsPanelType_OneBtn.ToString(), tipsPanelType_OneBtn.ToString(), Vector2.zero, UIManager.Instance.UIparent, onlyOne);
            // The negation uses Unity's object truth test, so a null or destroyed panel logs and
            // stops here.
            if (!tip){ Debug.LogError($"tips窗口未加载,请检查名字是否输入正确"); return; }
            Text text_content = TransformHelper.FindChildByName(tip.transform, "Text_Content").GetComponent<Text>();
            if (text_content==null) { Debug.Log("请确保提示信息的text物体 名字为 Text_Content"); return; }
            text_content.text = textcontent;
            // The single button only sends the panel back to the pool; no caller code runs.
            UIAddListenerManager.Find_AddListener(tip.transform, "Btn_Confirm",()=>{ GameObjectUIPool.Instance.CollectObject(tip); });
            // Making it the last sibling under the UI parent draws it above panels opened earlier.
            tip.transform.SetAsLastSibling();
        }
        #endregion

        #region 带交互的tips弹框
        /// <summary>
        /// ui界面上显示提示
        /// </summary>
        /// <param name="condition">条件为点击确定</param>
        public void CreateTips_TwoBtn(string textcontent, Action condition, TipsPanelType_TwoBtn tip_twobtn = TipsPanelType_TwoBtn.TipPanel_TwoBtn1, bool onlyOne = true) 
        {
            CanvasGroup tip = GameObjectUIPool.Instance.CreateUIObject(tip_twobtn.ToString(), tip_twobtn.ToString(), Vector2.zero, UIManager.Instance.UIparent, onlyOne);
            if (!tip){ Debug.LogError($"tips窗口未加载,请检查名字是否输入正确"); return; }
            Text text_content = TransformHelper.FindChildByName(tip.transform, "Text_Content").GetComponent<Text>();
            text_content.text = textcontent;
            // The panel is collected first and condition runs afterwards; cancel below only
            // collects and never calls condition.
            UIAddListenerManager.Find_AddListener(tip.transform, "Btn_Confirm", () => 
            {
                GameObjectUIPool.Instance.CollectObject(tip);
                condition?.Invoke();
            });
            UIAddListenerManager.Find_AddListener(tip.transform, "Btn_Cancle", () => { GameObjectUIPool.Instance.CollectObject(tip); });
            tip.transform.SetAsLastSibling();
        
        }
            
        /// <summary>
        /// ui界面上显示提示
        /// </summary>
        /// <param name="condition">条件为点击确定</param>
        public void CreateTips_TwoBtn(string textcontent, Action<bool> condition, TipsPanelType_TwoBtn tip_twobtn = TipsPanelType_TwoBtn.TipPanel_TwoBtn1, bool onlyOne = true) 
        {
            CanvasGroup tip = GameObjectUIPool.Instance.CreateUIObject(tip_twobtn.ToString(), tip_twobtn.ToString(), Vector2.zero, UIManager.Instance.UIparent, onlyOne);
            if (!tip){ Debug.LogError($"tips窗口未加载,请检查名字是否输入正确"); return; }
            Text text_content = TransformHelper.FindChildByName(tip.transform, "Text_Content").GetComponent<Text>();
            text_content.text = textcontent;
            // In this overload confirm reports true and cancel reports false, each after the panel
            // is collected, so one callback handles both answers.
            UIAddListenerManager.Find_AddListener(tip.transform, "Btn_Confirm", delegate {
                GameObjectUIPool.Instance.CollectObject(tip);
                condition?.Invoke(true);
            });
            UIAddListenerManager.Find_AddListener(tip.transform, "Btn_Cancle", delegate { GameObjectUIPool.Instance.CollectObject(tip); condition?.Invoke(false); });
            tip.transform.SetAsLastSibling();
        
        }
        #endregion
        #region 有input的tips弹框
        /// <summary>
        /// 弹出带有input的tip窗口
        /// </summary>
        public void CreateTips_TwoBtn_input(string textcontent, Action<string> condition, TipsPanelType_TwoBtn_Input tipsPanelType_TwoBtn_Input= TipsPanelType_TwoBtn_Input.TipPanel_TwoBtn_Input1, bool onlyOne = true) 
        {
            CanvasGroup tip = GameObjectUIPool.Instance.CreateUIObject(tipsPanelType_TwoBtn_Input.ToString(), tipsPanelType_TwoBtn_Input.ToString(), Vector2.zero, UIManager.Instance.UIparent, onlyOne);
            if (!tip){ Debug.LogError($"tips窗口未加载,请检查名字是否输入正确"); return; }
            Text text_content = TransformHelper.FindChildByName(tip.transform, "Text_Content").GetComponent<Text>();
            text_content.text = textcontent;
            // The first InputField under the panel is found once here, but its text is read only
            // when confirm is clicked, so it reflects what the user typed.
            InputField input = tip.GetComponentInChildren<InputField>();
            UIAddListenerManager.Find_AddListener(tip.transform, "Btn_Confirm", delegate {
                GameObjectUIPool.Instance.CollectObject(tip);
                // Without an InputField, condition is not called and an automatic text tip is
                // shown instead.
                if (input != null) condition.Invoke(input.text); else MonoSingleton<TipPanel_Text>.Instance.TipCreate_Text_auto("此面板未找到input,请联系开发者", TipType_text.Tip_Text_Auto1);
            });
            UIAddListenerManager.Find_AddListener(tip.transform, "Btn_Cancle", delegate { GameObjectUIPool.Instance.CollectObject(tip); });
            tip.transform.SetAsLastSibling();

        }
        #endregion
    }






/// <summary>
/// 双键字典
/// </summary>
/// <param name="T1">key1</param>
/// <param name="T2">key2</param>
/// <param name="T3">value</param>
public class MultiKeyDictionary<T1, T2, T3> : Dictionary<T1, Dictionary<T2, T3>> {

    //添加重载
    #region
    public Dictionary<T2, T3> this[T1 key]
    {
        // Reading a missing first key adds and returns an empty inner dictionary, so d[a][b] = v
        // works with no setup, but a plain read also adds an entry and raises Count.
        get
        {
            if(!ContainsKey(key))
                this.Add(key, new Dictionary<T2, T3>());

            Dictionary<T2,T3> value;
            TryGetValue(key, out  value);
            return value;
        }
    }
    //同时包含两个键
    public bool ContainsKey(T1 key1,T2 key2) {
        // Unlike the indexer, this check never adds entries.
        Dictionary<T2, T3> value;
        TryGetValue(key1, out value);
        // TryGetValue leaves value null when key1 is absent, so a missing first key gives false
        // rather than an exception.
        if (value == null) return false;
        return value.ContainsKey(key2);
    }
    #endregion
}
