/*
 * Drives the painting panel. Tab toggles show or hide the child of SelectPanel at the same index,
 * width toggles pick an evenly spaced brush width, two sliders set hue and alpha, and a button
 * saves the strokes. Awake activates every child of SelectPanel. Start then finds the nodes, wires
 * the sliders and listeners, and passes each tab toggle's state to that child's CanvasGroup.
 * Choices go into PainterManager, and opening the panel disables the reporter on
 * GameManagerRebuild until OnExit enables it again.
 */
using UnityEngine;
using UnityEngine.UI;

public class PainterPanel : BasePanel
{
    private ToggleGroup TG_Select;
    private Toggle[] toggles_Select;
    private Transform panelParent;//功能UI父物体

    //宽度面板
    private ToggleGroup widthPanel;
    private Toggle[] toggles_width;

    /// <summary>
    /// 色相选择器--色轮
    /// </summary>
    public Slider slider_color;

    /// <summary>
    /// 透明度选择器
    /// </summary>
    public Slider Slider_Alpha;

    public Button save;

    public override void OnInit()
    {
        base.OnInit();

        GameManagerRebuild.Instance.reporter.enabled = false;
    }

    public override void OnExit(bool isActive = false)
    {
        base.OnExit(isActive);

        GameManagerRebuild.Instance.reporter.enabled = true;
    }
    public void Awake()
    {
        panelParent = common.TransformHelper.FindChildByName(transform, "SelectPanel");
        print(panelParent.childCount);
        // From here on, the visibility of these children is handled through CanvasGroups rather
        // than by deactivating them.
        for (int i = 0; i < panelParent.childCount; i++)
        {
            panelParent.GetChild(i).gameObject.SetActive(true);
        }

    }

    /// <summary>
    /// The order matters: Findnode fills toggles_Select, toggles_width and save, and SliderListener
    /// assigns both sliders, before AddListener and the loop below use them. The width starts at
    /// minWidth until a width toggle turns on.
    /// </summary>
    public void Start()
    {
        //设置默认粗细
        PainterManager.Instance.currentWidth = minWidth;


        #region 初始化逻辑
        Findnode();
        SliderListener();
        AddListener();
        //功能面板初始化
        for (int i = 0; i < toggles_Select.Length; i++)
        {
            // Toggles and SelectPanel children pair by index. Returning stops the loop at the
            // first toggle that has no matching child.
            if (i >= panelParent.childCount) return;
            var tmpChild = panelParent.GetChild(i);
            common.CanvasGroupManager.SetActive_cg(common.TransformHelper.GetOrAddComponent<CanvasGroup>(tmpChild), toggles_Select[i].isOn);
        }

        #endregion
    }

    private void Findnode()
    {
        var TG_Select_tmp = common.TransformHelper.FindChildByName(transform, "Select");
        if (TG_Select_tmp != null)
        {
            TG_Select = TG_Select_tmp.GetComponent<ToggleGroup>();
        }
        else
        {
            print("未找到Select物体,");
        }
        // Toggles are collected in hierarchy order, and that order is the index used to pair them
        // with panel children and widths.
        toggles_Select = TG_Select.GetComponentsInChildren<Toggle>();
        var tmpWidth = common.TransformHelper.FindChildByName(transform, "WidthPanel");
        if (tmpWidth != null)
        {
            widthPanel = tmpWidth.GetComponent<ToggleGroup>();
        }
        else
        {
            print("未找到WidthPanel物体,");
        }
        toggles_width = widthPanel.GetComponentsInChildren<Toggle>();
        
        // Looked up by name, overriding any Inspector assignment of the public field.
        save = common.TransformHelper.FindChildByName(transform, "Button_save").GetComponent<Button>();
    }

    private void AddListener()
    {
        //根据选择显示功能
        for (int i = 0; i < toggles_Select.Length; i++)
        {
            // Copies the loop variable so that each closure keeps its own index.
            int index = i;
            toggles_Select[index].onValueChanged.AddListener((bool ison) =>
            {
                if (index >= panelParent.childCount) return;
                var tmpChild = panelParent.GetChild(index);
                common.CanvasGroupManager.SetActive_cg(common.TransformHelper.GetOrAddComponent<CanvasGroup>(tmpChild), ison);
            });
        }



        //监听切换宽度
        int widthSelectCount = toggles_width.Length;
        for (int i = 0; i < widthSelectCount; i++)
        {
            int index = i;

            toggles_width[index].onValueChanged.AddListener((bool ison) =>
            {
                // Widths are spaced evenly from minWidth to maxWidth by toggle index, and only the
                // toggle that turns on writes a width. Example: with the defaults 0.1 and 1 and
                // four toggles, the step is 0.9 / 3 = 0.3, giving 0.1, 0.4, 0.7 and 1.0.
                if (ison)
                    PainterManager.Instance.currentWidth = minWidth + (maxWidth - minWidth) / (widthSelectCount - 1) * index;
            });

        }


        //保存添加监听
        save.onClick.AddListener(() =>
        {
            Painter_pen.Instance.SaveLineRender();
        });

    }

    [SerializeField]
    float minWidth = 0.1f;
    [SerializeField]
    float maxWidth = 1;
    /// <summary>
    /// Hue ramp used as the hue slider's background, one pixel per colour. It runs in reverse hue
    /// order, so it roughly matches the 1 - value mapping: slider value 0 is hue 1 (red), 0.5 is
    /// hue 0.5 (cyan), and 1 is hue 0 (red).
    /// </summary>
    private Color[] colors = new Color[] {
        new Color(1, 0, 0),
        new Color(1, 0, 1),
        new Color(0, 0, 1),
        new Color(0, 1, 1),
        new Color(0, 1, 0),
        new Color(1, 1, 0),
        new Color(1, 0, 0)
        };

    private void SliderListener()
    {
        // Both sliders are found by name, replacing any Inspector references in the public fields.
        slider_color = common.TransformHelper.FindChildByName(transform, "Slider_ColorSelect").GetComponent<Slider>();
        Slider_Alpha = common.TransformHelper.FindChildByName(transform, "Slider_Alpha").GetComponent<Slider>();
        var Slider_Alpha_BG = common.TransformHelper.FindChildByName(Slider_Alpha.transform, "Background").GetComponent<Image>();

        slider_color.minValue = 0f;
        slider_color.maxValue = 1f;
        Image img_handle_color = slider_color.handleRect.GetComponent<Image>();


        // Handle colour and brush hue start from the slider's current value. Example: a value of
        // 0.25 gives hue 0.75.
        var Init_slider_color = Color.HSVToRGB(1 - slider_color.value, 1, 1);
        img_handle_color.color = Init_slider_color;
        PainterManager.Instance.currentColorH = 1 - slider_color.value;
        // A 7x1 texture of the ramp; Apply uploads the pixels before the sprite is built from
        // them.
        Texture2D tex = new Texture2D(colors.Length, 1);

        tex.SetPixels(colors);
        tex.Apply();

        //设置背景的颜色
        slider_color.transform.Find("Background").GetComponent<Image>().sprite = Sprite.Create(tex, new Rect(Vector2.zero, new Vector2(colors.Length, 1)), Vector3.one * 0.5f);

        //去除填充区的颜色，填充区颜色设置为透明（不透明度设置为0）
        slider_color.fillRect.GetComponent<Image>().enabled = false;

        //颜色变化的回调
        slider_color.onValueChanged.AddListener((_value) =>
        {
            // The same colour also tints the alpha slider's background, so that slider always
            // shows the current hue.
            var tmpcolor = Color.HSVToRGB(1 - _value, 1, 1);
            img_handle_color.color = tmpcolor;

            PainterManager.Instance.currentColorH = 1 - _value;

            //同时改变透明度BG颜色
            Slider_Alpha_BG.color = tmpcolor;
        });


        //透明度设置
        Slider_Alpha.value = 1f;
        // The value of 1 was set while the range was still the default, and it stays inside
        // alpha_min to alpha_max. Because the listener is added afterwards, this change writes
        // nothing to PainterManager, whose currentAlpha already starts at 1.
        Slider_Alpha_BG.color = Init_slider_color;
        Slider_Alpha.minValue = alpha_min;
        Slider_Alpha.maxValue = alpha_max;
        Image img_handle_alpha = Slider_Alpha.handleRect.GetComponent<Image>();

        // The handle keeps its RGB and takes only the slider value as alpha, so it fades as
        // opacity drops.
        img_handle_alpha.color = new Color(img_handle_alpha.color.r, img_handle_alpha.color.g, img_handle_alpha.color.b, Slider_Alpha.value);

        Slider_Alpha.onValueChanged.AddListener((value) =>
        {
            PainterManager.Instance.currentAlpha = value;
            img_handle_alpha.color = new Color(img_handle_alpha.color.r, img_handle_alpha.color.g, img_handle_alpha.color.b, value);
        });
    }

    public float alpha_min = 0.2f;
    public float alpha_max = 1;
}
