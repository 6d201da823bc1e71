/*
 * Lets a vertical drag resize the map image and move the search panel along with it, and shows the
 * own-location button only while the image is large enough. Each drag shifts the image's top
 * offset by the pointer's y delta: at -3000 or below the image is hidden, above -400 the drag is
 * ignored, and in between both the offset and the panel move.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class OnDragHandle : MonoBehaviour,IDragHandler
{
    public RawImage mapImage;
    public GameObject Floors;
    public GameObject MyselfLocationBtn;
    public GameObject SearchPanel;
    // Start is called before the first frame update
    void Start()
    {
        //默认图片大小为3384 * 1797 1.88158566219
        //2160 * 1148 height 42  1.88132729354755
        print(mapImage.rectTransform.sizeDelta.ToString());
    }

    // Update is called once per frame
    void Update()
    {
        // The button is hidden once sizeDelta.y is at or below -2000; this is checked on every
        // frame.
        if (mapImage.rectTransform.sizeDelta.y <= -2000)
        {
            MyselfLocationBtn.SetActive(false);
        }
        else
        {
            MyselfLocationBtn.SetActive(true);
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        //直接控制二维高度，超出指定范围就隐藏图片
        Vector2 temp = mapImage.rectTransform.offsetMax;
        temp.y += eventData.delta.y;
        if (temp.y <= -3000)
        {
            mapImage.gameObject.SetActive(false);
        }
        else if(temp.y > -400)
        {
            return;
        }
        else
        {
            Vector3 searchPos = SearchPanel.GetComponent<RectTransform>().localPosition;
            searchPos.y += eventData.delta.y;
            SearchPanel.GetComponent<RectTransform>().localPosition = searchPos;
            mapImage.gameObject.SetActive(true);
            mapImage.rectTransform.offsetMax = temp;
        }
    }
}
