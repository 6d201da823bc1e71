/*
 * Turns each edit of the attached InputField into a list of destination buttons. On every change
 * it destroys the buttons under ParentofDestinationBtn, reloads the name-to-id map from
 * ARNavigation_UIInput, and creates one LocationBtn for each store name that contains the typed
 * text. After the buttons are built, DestinationBtnHandle attaches their click handlers.
 * GetSearchDicKey and GetSearchDicValue look up the map in either direction, return an empty
 * string when nothing matches, and rely on Start having created SearchDic.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class LocationListHandle : MonoBehaviour, IPointerClickHandler
{
    public GameObject LocationScrollView;
    public GameObject ParentofDestinationBtn;
    public GameObject LocationBtn;
    protected static LocationListHandle m_Instance;
    //name-id对应表
    //string str=店铺名称=>id=>searchItem=>会搜索属于id也属于店铺名称的元素，因此改用键值为name-id的字典
    private Dictionary<string, string> SearchDic;


    public static LocationListHandle Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = FindObjectOfType<LocationListHandle>();
            }
            return m_Instance;
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        SearchDic = new Dictionary<string, string>();
        // Old buttons are destroyed at once rather than at the end of the frame, so the
        // GetComponentsInChildren call in DestinationHandle later in this handler finds only the
        // new buttons.
        gameObject.GetComponent<InputField>().onValueChanged.AddListener((string str) =>
        {
            //清除下面的UIButton
            foreach (Button button in ParentofDestinationBtn.GetComponentsInChildren<Button>(true))
            {
                //清除指定对象
                UnityEngine.Object.DestroyImmediate(button.gameObject);
            }
            if(SearchDic.Count > 0)
            {
                SearchDic.Clear();
            }
            SearchDic = ARNavigation_UIInput.Instance.getStoreInfoIndex();
            List<string> selectedSearchResult = new List<string>();
            if (SearchDic.Count > 0)
            {
                foreach (KeyValuePair<string,string> m in SearchDic)
                {
                    Debug.Log(m.Key + ":" + m.Value);
                    // Matching is a case-sensitive substring test on the store name, and an empty
                    // query selects nothing, so clearing the field leaves no buttons; e.g. "Caf"
                    // matches "Cafe Bar" but "caf" does not.
                    if (m.Key.Contains(str) && !string.IsNullOrEmpty(str))
                    {
                        selectedSearchResult.Add(m.Key);
                    }
                }
            }
            if (selectedSearchResult.Count > 0)
            {
                // Shown only when there are results, and before the buttons are built, so that their
                // texts can be found. With none, the scroll view keeps its previous visibility.
                LocationScrollView.SetActive(true);
                for (int i = 0; i < selectedSearchResult.Count; i++)
                {
                    GameObject locationBtn = GameObject.Instantiate(LocationBtn);
                    //子类设置为父类下面
                    locationBtn.transform.SetParent(ParentofDestinationBtn.transform);
                    //不然会变成父类子类的一倍大小
                    locationBtn.transform.localScale = Vector3.one;
                    locationBtn.GetComponentInChildren<Text>().text = selectedSearchResult[i];
                }
                //按钮响应用户的操作，因此需要在创建按钮的同时增加相应的方法。这样才能监听用户对按钮的操作
                DestinationBtnHandle.Instance.DestinationHandle();
            }
            // Forces a full garbage collection on every keystroke, after the old buttons and the
            // result list are released.
            GC.Collect();
        });
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (eventData.pointerPress == gameObject)
        {
            Debug.LogFormat("{0}被点击了", eventData.pointerPress.tag);
        }
    }

    public string GetSearchDicKey(string valueData)
    {
        if(SearchDic.Count > 0)
        {
            // Linear scan by value; if several names share an id, the first one in enumeration
            // order is returned.
            Dictionary<string, string>.Enumerator enumerator = SearchDic.GetEnumerator();
            while (enumerator.MoveNext())
            {
                if (enumerator.Current.Value.Equals(valueData))
                {
                    return enumerator.Current.Key;
                }
            }
        }
        return string.Empty;
    }

    public string GetSearchDicValue(string keyData)
    {
        if (SearchDic.Count > 0)
        {
            // Linear scan over the keys with Equals; returns the mapped id, or an empty string
            // when the name is absent.
            foreach(string key in SearchDic.Keys)
            {
                if(key.Equals(keyData))
                {
                    return SearchDic[key];
                }
            }
        }
        return string.Empty;
    }
}
