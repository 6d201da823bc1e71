/*
 * Shows pooled text tips on the main UI canvas in two stacking modes. Auto tips are placed just
 * above a base height, and each new one pushes the other auto tips up before fading out after a
 * delay. Manual tips are tracked by key: a key whose tip is still active is not created again, new
 * tips stack below the existing ones, and collecting a key hides its tip and moves those below it
 * back up. Init must run first, because it takes the canvas and creates the list and dictionary
 * that both modes use.
 */
using System.Collections.Generic;
using common;
using DG.Tweening;
using ICSharpCode.SharpZipLib.Zip;
using UIFramework;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The member names are also the prefab names and pool keys that the TipCreate overloads pass to
/// the UI pool.
/// </summary>
public enum TipType_text
{
    /// <summary>
    /// 自动适应提示面板  向上偏移 对于复数同一Prefab的 Type 允许出现正在生存的依次上升
    /// </summary>
    Tip_Text_Auto1,
    Tip_Text_Auto2,
    /// <summary>
    /// 手动提示面板 固定位置创建 类型不同 位置不同 对于同一Prefab的 Type 不允许在生存的情况下再创建一份
    /// </summary>
    Tip_Text_manual1,
    Tip_Text_manual2,
}

public class TipPanel_Text : MonoSingleton<TipPanel_Text>
{
    /// <summary>
    /// Assigned in Init from the UI manager's parent and used as the parent of every tip.
    /// </summary>
    public Transform Canvas_Main;

    /// 仅限于创建 自动适应的提示框(TipPanel_Text_Auto) 
    private List<string> _list_TipText_Auto;

    /// 仅限于创建 自动适应的提示框(Tip_Text_manual1) 的键  tip位置由键的数量决定
    private Dictionary<string, CanvasGroup> dic_manual;

    /// <summary>
    /// The divisor in the base height: Screen.height divided by this value is subtracted from half
    /// the screen height, and 0 is replaced with 0.01.
    /// </summary>
    private float tiptextPos_percent = 3;

    /// <summary>
    /// The gap left between stacked tips, also half-added to the base offset.
    /// </summary>
    private float TipText_spacing = 6;

    public override void Init()
    {
        //canvas画布
        Canvas_Main = UIManager.Instance.UIparent;
        _list_TipText_Auto = new List<string>();
        dic_manual = new Dictionary<string, CanvasGroup>();
    }

    private void Start()
    {
    }

    /// <summary>
    /// 获取要创建的 TCP_Manual 提示框 屏幕中点坐标
    /// </summary>
    private float GetScreenPos_tipText(bool auto, RectTransform _rect = null)
    {
        // Worked example: height 1080 and divisor 3 give 540 − 360 = 180; a 60-high rect gives
        // offset 3 + 30 = 33, so auto tips return 213 and manual tips 147. Screen.height / 2 is
        // integer division, and a null _rect throws.
        float highestPos = Screen.height / 2 - Screen.height / (tiptextPos_percent == 0 ? 0.01f : tiptextPos_percent);
        float offsetPos = TipText_spacing / 2 + _rect.rect.height / 2;
        offsetPos = auto ? offsetPos : -offsetPos;
        return highestPos + offsetPos;
    }

    /// <summary>
    /// 创建自动适应的界面
    /// </summary>
    /// <param name="textContent">文本内容</param>
    /// <param name="tipType_text">提示框类型</param>
    public void TipCreate_Text_auto(string textContent, TipType_text tipType_text = TipType_text.Tip_Text_Auto1)
    {
        TipCreate_Text_auto(tipType_text.ToString(), textContent, 1.5f, 0.5f);
    }

    /// <summary>
    /// 创建自动适应的界面
    /// </summary>
    /// <param name="tipPrefabName">提示预设体名</param>
    /// <param name="textContent">文本内容</param>
    /// <param name="delayTime">停留时间</param>
    /// <param name="transtionTime">转场时间</param>
    public void TipCreate_Text_auto(string tipPrefabName, string textContent, float delayTime = 1f,
        float transtionTime = 0.5f)
    {
        // The prefab name is used as both the pool key and the prefab name.
        CanvasGroup tip_Text_Auto = GameObjectUIPool.Instance.CreateUIObject(tipPrefabName,tipPrefabName ,
            new Vector2(0, 0), Canvas_Main, false, false);
        if (tip_Text_Auto == null)
        {
            Debug.LogError("获取Tip提示框失败, 空");
            return;
        }

        //获取Transform组件
        if (tip_Text_Auto.TryGetComponent(out RectTransform TTA_rectTransform))
        {
            //计算并设置提示框界面位置
            TTA_rectTransform.anchoredPosition = new Vector2(0, GetScreenPos_tipText(true, TTA_rectTransform));


            //播放界面动画并隐藏界面
            DotweenHelper.Dotween_CG_Setactive(tip_Text_Auto, false, delayTime, transtionTime);

            //遍历缓存池中所有存在的提示框
            float offsetPos = TTA_rectTransform.rect.height + TipText_spacing;
            //遍历缓存池中所有存在的提示框
            List<CanvasGroup> TTA_list = GameObjectUIPool.Instance.FindObjectFromKeys(_list_TipText_Auto);
            // Every other pooled tip found for the recorded keys moves up by the new tip's height
            // plus spacing, e.g. 60 + 6 = 66, so older tips rise above the newest.
            foreach (CanvasGroup tip_TalkGround_Auto in TTA_list)
            {
                //如果不是要创建的提示框则调整所有缓存提示框的位置
                if (tip_TalkGround_Auto != tip_Text_Auto)
                    tip_TalkGround_Auto.GetComponent<RectTransform>().anchoredPosition += new Vector2(0, offsetPos);
            }
        }

        //添加提示框到缓存自动提示框表等待调整位置
        if (!_list_TipText_Auto.Contains(tipPrefabName))
            _list_TipText_Auto.Add(tipPrefabName);

        //获取提示文字输出框 修改文字
        Text tip_TalkGround_Auto_Warning = tip_Text_Auto.GetComponentInChildren<Text>();
        // The text is set only when the tip has a Text child.
        if (tip_TalkGround_Auto_Warning)
        {
            tip_TalkGround_Auto_Warning.text = textContent;
        }
    }


    /// <summary>
    /// 创建手动适应的提示框
    /// </summary>
    /// <param name="textContent">文本内容</param>
    /// <param name="tipType_text">提示框类型</param>
    public void TipCreate_Text_manual(string key, string textContent,
        TipType_text tipType_text = TipType_text.Tip_Text_manual1)
    {
        // The enum member name is used as the prefab name.
        TipCreate_Text_manual(key, tipType_text.ToString(), textContent);
    }

    private void TipCreate_Text_manual(string key, string prefabname, string content = "")
    {
        // Returns early while the key's tip is still active, so one key never shows two manual
        // tips at once.
        if (dic_manual.ContainsKey(key) && dic_manual[key] != null && dic_manual[key].GetActive_cg())
        {
            return;
        }

        CanvasGroup tip_Text_manual = GameObjectUIPool.Instance.CreateUIObject(prefabname, prefabname,
            new Vector2(0, 0), Canvas_Main, false, false);
        if (tip_Text_manual == null)
        {
            Debug.LogError("获取Tip提示框失败, 空");
            return;
        }

        // The tip is stored before positioning, so the loop below finds it and skips it.
        dic_manual[key] = tip_Text_manual;
        //获取Transform组件
        if (tip_Text_manual.TryGetComponent(out RectTransform TTM_rectTransform))
        {
            //计算并设置提示框界面位置
            float pos_y = GetScreenPos_tipText(false, TTM_rectTransform);
            // Each other tip in the dictionary lowers the new one by its height plus spacing; e.g.
            // a base of 147 with two 60-high tips gives 147 − 132 = 15.
            foreach (CanvasGroup cg in dic_manual.Values)
            {
                if (cg != tip_Text_manual)
                {
                    pos_y -= (cg.GetComponent<RectTransform>().rect.height + TipText_spacing);
                }
            }

            TTM_rectTransform.anchoredPosition = new Vector2(0, pos_y);
        }

        //设置提示文字
        if (content != "")
        {
            Text tip_TalkGround_Auto_Warning = tip_Text_manual.GetComponentInChildren<Text>();
            if (tip_TalkGround_Auto_Warning)
            {
                tip_TalkGround_Auto_Warning.text = content;
            }
        }
    }

    /// <summary>
    /// Unknown keys are ignored. Otherwise the tip is hidden, every tip positioned lower moves up
    /// by its height plus spacing, and the key is dropped even if its entry was null.
    /// </summary>
    public void TipCollect_Text_manual(string key)
    {
        if (dic_manual.ContainsKey(key))
        {
            if (dic_manual[key] != null)
            {
                dic_manual[key].gameObject.SetActive(false);
                RectTransform collt_rect = dic_manual[key].GetComponent<RectTransform>();
                float offset = collt_rect.rect.height;
                foreach (var t in dic_manual.Keys)
                {
                    RectTransform rect = dic_manual[t].GetComponent<RectTransform>();
                    // The collected tip is not lower than itself, so it keeps its position; e.g.
                    // tips at 147, 81 and 15 with the top one collected end up at 147 and 81.
                    if (rect.anchoredPosition.y < collt_rect.anchoredPosition.y)
                        rect.anchoredPosition = new Vector2(0, rect.anchoredPosition.y + offset + TipText_spacing);
                }
            }

            dic_manual.Remove(key);
        }
    }
}
