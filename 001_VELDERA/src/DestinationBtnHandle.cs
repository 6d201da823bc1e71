/*
 * Wires click handlers onto the destination buttons under ParentofDestinationBtn;
 * LocationListHandle rebuilds those buttons on each search edit and then calls DestinationHandle.
 * A click copies the button's label into the search field, hides the result list, binds a reset
 * handler to the clear button and asks ARNavigation_UIInput to compute the route. The reset
 * empties the field, hides the route panels, stops Navigation with an empty URL and clears the
 * drawn path.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Events;

public class DestinationBtnHandle : MonoBehaviour
{
    public GameObject ParentofDestinationBtn;
    public Button removeTextBtn;
    public GameObject LocationScrollView;
    public InputField SearchLocation;
    public GameObject Route;
    //路径详情Panel
    public GameObject RouteDetailPanel;
    public GameObject NavigationPanel;
    List<Button> Btns = new List<Button>();
    protected static DestinationBtnHandle m_Instance;
    public static DestinationBtnHandle Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = FindObjectOfType<DestinationBtnHandle>();
            }
            return m_Instance;
        }
    }
    void Start()
    {
    }

    public void DestinationHandle()
    {
        //获取下方目的地串列的所有按钮
        Btns = ParentofDestinationBtn.GetComponentsInChildren<Button>().ToList();
        for (int i = 0; i < Btns.Count; i++)
        {
            // index is copied on each pass so that each lambda captures its own button rather than
            // the loop variable's final value.
            int index = i;
            Btns[index].onClick.AddListener(() =>
            {
                SearchLocation.text = Btns[index].GetComponentInChildren<Text>().text;
                //搜索列表隐藏
                LocationScrollView.SetActive(false);                
                removeTextBtn.gameObject.SetActive(true);
                // RemoveAllListeners keeps repeated clicks from stacking several reset handlers on
                // the clear button.
                removeTextBtn.onClick.RemoveAllListeners();
                removeTextBtn.onClick.AddListener(() =>
                {
                    SearchLocation.text = "";
                    removeTextBtn.gameObject.SetActive(false);
                    Route.SetActive(false);
                    RouteDetailPanel.SetActive(false);
                    NavigationPanel.SetActive(false);
                    Navigation.Instance.SetValues(true,string.Empty);
                    Navigation.Instance.restNavigation();
                    DrawPath.Instance.resetPath();
                });
                ARNavigation_UIInput.Instance.CaclulateNavigationPath();
            });
        }
    }

}
