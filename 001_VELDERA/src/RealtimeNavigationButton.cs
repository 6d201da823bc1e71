/*
 * Starts real-time navigation. Ending an edit in either input copies its text into StartText or
 * DestinationText, which DrawPath.Update reads once AppController raises DrawPlanePath. A click
 * sets realtimenav for AppController.Update and swaps the setup widgets for the finish button.
 */
using UnityEngine;
using UnityEngine.UI;

public class RealtimeNavigationButton : MonoBehaviour
{
    /// <summary>
    /// Only AppController's finish branch sets it back to false.
    /// </summary>
    public static bool realtimenav = false;
    public GameObject StartInput;
    public GameObject DestiantionInput;
    public GameObject SelectDes;
    public GameObject InitPos;
    public GameObject RealNav;
    public GameObject FinishNav;
    public static string StartText;
    public static string DestinationText;
    // Start is called before the first frame update
    void Start()
    {
        Button btn = GetComponent<Button>();
        btn.onClick.AddListener(OnClick);

        InputField StartIn = StartInput.GetComponent<InputField>();
        StartIn.onEndEdit.AddListener(OnStartEndEdit);

        InputField DesIn = DestiantionInput.GetComponent<InputField>();
        DesIn.onEndEdit.AddListener(OnDestinationEndEdit);
    }

    // Update is called once per frame
    void Update()
    {

    }

    void OnClick()
    {
        realtimenav = true;
        InitPos.SetActive(false);
        StartInput.SetActive(false);
        DestiantionInput.SetActive(false);
        SelectDes.SetActive(false);
        RealNav.SetActive(false);
        this.FinishNav.SetActive(true);
    }

    void OnStartEndEdit(string value)
    {
        StartText = value;
    }

    void OnDestinationEndEdit(string value)
    {
        DestinationText = value;
    }
}
