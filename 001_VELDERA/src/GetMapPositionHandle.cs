/*
 * Handles a pannable map image: one-finger drags move its RectTransform within fixed limits, and a
 * click picks a store near the clicked point and starts navigation to it. OnPointerClick divides
 * the press position by the UI scale factors from ARNavigation_UIInput, compares the result with
 * each store's parsed axisX/axisY, and writes a store within minDis into SearchLocation before
 * requesting a route. restSetting empties the search, hides the route panels and resets Navigation
 * and DrawPath; both the click and removeBtn bind it to the clear button. The clicked position
 * stays in mapPosition2D for GetClickPosition.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

public class GetMapPositionHandle : MonoBehaviour,IPointerClickHandler
{
    public InputField SearchLocation;
    //搜索框清空按键
    public Button removeTextBtn;
    public GameObject Route;
    //路径详情Panel
    public GameObject RouteDetailPanel;
    public GameObject NavigationPanel;
    public GameObject MinimapCamera;
    //地图位置
    Vector2 mapPosition2D = Vector2.zero;
    //最小距离
    float minDis = 10;
    protected static GetMapPositionHandle m_Instance;
    //控制相机移动
    bool controCameraMove = false;
    //计时器
    float offetTime = 0.01f;
    /// <summary>
    /// deltaScale is the camera height change per pixel of pinch distance change; deltaTranslate
    /// turns drag pixels into local position offset, e.g. a 40 px drag moves the map by 1.6.
    /// </summary>
    static float deltaScale = 0.01f;
    static float deltaTranslate = 0.04f;
    Vector2 lastPos;
    Vector2 currentPos;
    //上一帧的时间
    float timer = 0;
    public static GetMapPositionHandle Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = FindObjectOfType<GetMapPositionHandle>();
            }
            return m_Instance;
        }
    }
    // Start is called before the first frame update
    void Start()
    {
        
    }

    public void setValues(bool status)
    {
        controCameraMove = status;
    }

    // Update is called once per frame
    void Update()
    {
        // Only single-touch input drives panning; with two or more fingers nothing happens here.
        if (Input.touchCount == 1)
        {
            OnFingerSliding();
        }
    }

    IEnumerator ControlCameraMove()
    {
        while (true)
        {
            var firstOldTouch = Input.GetTouch(0);
            var secondOldTouch = Input.GetTouch(1);
            var oldDistance = Vector2.Distance(firstOldTouch.position, secondOldTouch.position);
            yield return 0;
            var firstNewTouch = Input.GetTouch(0);
            var secondNewTouch = Input.GetTouch(1);
            var newDistance = Vector2.Distance(firstNewTouch.position, secondNewTouch.position);
            //当手指之间的距离发生变化时=>小于号为=>缩小情况
            Vector3 pos = MinimapCamera.transform.localPosition;
            // The loop ends once the camera's local height leaves the 1.5 to 8.02 range; the test
            // runs before the step is applied, so the last step can land outside that range.
            if (pos.y > 8.02f || pos.y < 1.5f)
            {
                break;
            }
            // Fingers moving together raise the camera and moving apart lowers it; e.g. a distance
            // of 300 then 280 adds 20 * 0.01 = 0.2 to y.
            if (oldDistance > newDistance)
            {
                var dis = oldDistance - newDistance;
                pos.y += dis * deltaScale;
                MinimapCamera.transform.localPosition = pos;

            }
            //当手指之间的距离发生变化时=>大于号代表放大情况
            else if (oldDistance < newDistance)
            {
                var dis = newDistance - oldDistance;
                pos.y -= dis * deltaScale;
                MinimapCamera.transform.localPosition = pos;
            }
        }
        
    }

    //获得点击Left部分点
    public void OnPointerClick(PointerEventData eventData)
    {
        if (eventData.pointerPress == gameObject)
        {
            mapPosition2D = eventData.pressPosition;
            // Converts screen pixels into map coordinates with the scale factors, so the result
            // can be compared with the stores' axisX/axisY.
            mapPosition2D.x = (mapPosition2D.x) / ARNavigation_UIInput.Instance.getXscale();
            mapPosition2D.y = (mapPosition2D.y) / ARNavigation_UIInput.Instance.getYscale();
            List<VELDERA.NavigationStoreInfo> navigationStoreInfos = ARNavigation_UIInput.Instance.getStoreInfo();
            Dictionary<string, Vector2> searchList = new Dictionary<string, Vector2>();
            if (navigationStoreInfos.Count > 0)
            {
                foreach (VELDERA.NavigationStoreInfo navigationStoreInfo in navigationStoreInfos)
                {
                    Vector2 storePos = new Vector2();
                    // InvariantCulture makes "12.5" parse the same on devices that use comma
                    // decimals; a malformed value throws.
                    storePos.x = float.Parse(navigationStoreInfo.axisX, System.Globalization.CultureInfo.InvariantCulture);
                    storePos.y = float.Parse(navigationStoreInfo.axisY, System.Globalization.CultureInfo.InvariantCulture);
                    if (Mathf.Abs((mapPosition2D - storePos).magnitude) <= minDis)
                    {
                        // Of two in-range stores that share a businessName, the later one is kept.
                        searchList[navigationStoreInfo.business.businessName] = storePos;
                    }
                }
            }
            UnityEngine.Debug.LogFormat("{0}被点击了，点击位置为{1}", eventData.pointerPress.tag, eventData.pressPosition.ToString());
            if (searchList.Count > 0)
            {
                //重置设置
                restSetting();
                // Each key overwrites the text, so with several stores in range the field ends up
                // holding the last one enumerated.
                foreach (KeyValuePair<string, Vector2> pair in searchList)
                {
                    SearchLocation.text = pair.Key;
                }
                //可清空末尾文本
                removeTextBtn.gameObject.SetActive(true);
                removeTextBtn.onClick.RemoveAllListeners();
                removeTextBtn.onClick.AddListener(() =>
                {
                    //状态重置
                    restSetting();
                });
                // The route is requested only when a store was found, after the field holds its
                // name.
                ARNavigation_UIInput.Instance.CaclulateNavigationPath();
            }
        }
    }
    public Vector2 GetClickPosition()
    {
        return mapPosition2D;
    }
    public void restSetting()
    {
        SearchLocation.text = "";
        removeTextBtn.gameObject.SetActive(false);
        Route.SetActive(false);
        RouteDetailPanel.SetActive(false);
        NavigationPanel.SetActive(false);
        Navigation.Instance.SetValues(true, string.Empty);
        Navigation.Instance.restNavigation();
        DrawPath.Instance.resetPath();
    }
    public void removeBtn()
    {
        removeTextBtn.gameObject.SetActive(true);
        removeTextBtn.onClick.RemoveAllListeners();
        removeTextBtn.onClick.AddListener(() =>
        {
            restSetting();
        });
    }
    public void OnFingerSliding()
    {
        // lastPos is set on Began and after each applied move, so each move is the displacement
        // since the last one, not since the touch started.
        if (Input.touchCount == 1)
        {
            if (Input.touches[0].phase == TouchPhase.Began)
            {
                lastPos = Input.touches[0].position;
                currentPos = Input.touches[0].position;
                timer = 0;
            }
            if (Input.touches[0].phase == TouchPhase.Moved)
            {
                currentPos = Input.touches[0].position;
                timer += Time.deltaTime;
                if (timer > offetTime)
                {
                    CaculateSlidingArea();
                    lastPos = currentPos;
                }
            }
        }
    }

    public void CaculateSlidingArea()
    {
        Vector3 pos = gameObject.GetComponent<RectTransform>().localPosition;

        float theta = 0;
        Vector3 move = Vector3.zero;
        // Drags within 45 degrees of left or right go to CaculateMapLoc, which bounds x; steeper
        // ones go to CaculateVerticalDir, which bounds y. Both apply the full 2D move, and a drag
        // with no x change does nothing. E.g. move (-10, 4) is about 21.8 degrees from left, so
        // pos gains (-0.4, 0.16).
        if (currentPos.x < lastPos.x)
        {
            move = (currentPos - lastPos);
            theta = Vector3.Angle(move, Vector3.left);
            if (theta <= 45)
            {
                pos += move * deltaTranslate;
                CaculateMapLoc(pos);
            }
            else
            {
                CaculateVerticalDir(pos);
            }

        }
        if (currentPos.x > lastPos.x)
        {
            move = (currentPos - lastPos);
            theta = Vector3.Angle(move, Vector3.right);
            if (theta <= 45)
            {
                pos += move * deltaTranslate;
                CaculateMapLoc(pos);
            }
            else
            {
                CaculateVerticalDir(pos);
            }
        }
    }

    public void CaculateVerticalDir(Vector3 pos)
    {
        Vector3 move = (currentPos - lastPos);
        pos += move * deltaTranslate;
        CaculateVerticalMapLoc(pos);
    }

    public void CaculateMapLoc(Vector3 pos)
    {
        // The whole move is dropped if |x| would pass 1400; y is not checked on this path.
        if (Mathf.Abs(pos.x) > 1400) return;
        gameObject.GetComponent<RectTransform>().localPosition = pos;
    }
    public void CaculateVerticalMapLoc(Vector3 pos)
    {
        // The whole move is dropped if |y| would pass 580; x is not checked on this path.
        if (Mathf.Abs(pos.y) > 580) return;
        gameObject.GetComponent<RectTransform>().localPosition = pos;
    }
}
