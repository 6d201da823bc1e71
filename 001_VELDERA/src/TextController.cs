/*
 * Scrolls a UI Text leftward from the right screen edge as one row of a moving banner. SetContent
 * sets text, color, size, width, speed and row, and must run before Update moves the text
 * sensibly. Update adds up travelled distance from elapsed time, calls the row callback once the
 * text has moved past its width, then destroys the object when fully off screen.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class TextController : MonoBehaviour
{
    Text _textObj;

    public Text textObj
    {
        get
        {
            if (_textObj == null)
            {
                _textObj = GetComponent<Text>();
            }
            return _textObj;
        }
    }

    /// <summary>
    /// Estimated text length plus random padding of 1000 to 1500, e.g. 10 chars at size 40 gives
    /// 200 plus padding.
    /// </summary>
    public float width;
    public float speed = 1.0f;
    /// <summary>
    /// Static, so changing it rescales every instance's speed at once.
    /// </summary>
    public static float speedScal = 0.8f;
    public float totalLen = 0f;
    public float startTime;
    public float lastTime;
    private Action<int> OnAllShow;
    private int line;

    // Use this for initialization
    void Awake()
    {
    }

    /// <summary>
    /// 设置文字弹幕内容
    /// </summary>
    /// <param name="text">内容</param>
    /// <param name="fontColor">颜色</param>
    /// <param name="opaque">透明度</param>
    /// <param name="showTime">显示时间</param>
    /// <param name="_line">行数</param>
    public void SetContent(string text, Color fontColor, int fontSize, float opaque, float showTime, int _line, Action<int> _OnAllShow)
    {
        // 设置文字内容
        textObj.text = text;
        // 设置颜色
        textObj.color = fontColor;
        // 设置透明度
        Color c = textObj.color;
        // Alpha is fontColor.a times opaque, e.g. 1 × 0.5 gives 0.5.
        c.a *= opaque;
        textObj.color = c;
        
        // 计算文字宽度
        width = text.Length * fontSize / 2 + UnityEngine.Random.Range(1000, 1500);
        // 设置文字大小
        textObj.fontSize = fontSize;
        // 设置文字宽
        textObj.rectTransform.sizeDelta = new Vector2(width, fontSize + 30);
        // 计算文字飞行速度
        speed = Screen.width / showTime;
        // 记录时间
        lastTime = Time.time;
        line = _line;

        // 计算文字高度(居中显示)
        float textHeight = GetComponent<Text>().fontSize / 2f;
        // 设置文字框位置
        textObj.rectTransform.position = new Vector3(Screen.width, Screen.height *(8 - _line) / 8 - textHeight, textObj.rectTransform.position.z);
        OnAllShow = _OnAllShow;
    }

    public float GetTotalLen()
    {
        return totalLen;
    }

    // Update is called once per frame
    void Update()
    {
        // 累加距离
        totalLen += (Time.time - lastTime) * speed * speedScal;
        // Resetting lastTime makes each frame add only its own elapsed time.
        lastTime = Time.time;
        
        // 移动文字框
        textObj.rectTransform.position = new Vector3(Screen.width - totalLen, textObj.rectTransform.position.y);

        // 当前字数飞走后，加载下一个字 防止弹出后重叠部分过多
        if (totalLen > width)
        {
            OnAllShow?.Invoke(line);
            // Clearing it makes the callback fire only once per SetContent.
            OnAllShow = null;
        }
        // 文字框完全移出屏幕时，销毁文字框，节省内存
        if (totalLen > Screen.width + width)
        {
            Destroy(textObj.gameObject);
        }
    }
}
