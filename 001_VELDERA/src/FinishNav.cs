using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Ends navigation: raises the flag AppController and DrawPath reset on, shows the initial-position
/// control again and hides this button.
/// </summary>
public class FinishNav : MonoBehaviour
{
    public GameObject InitPos;
    public GameObject FinishNavbtn;

    public static bool isFiniNav;
    // Start is called before the first frame update
    void Start()
    {
        isFiniNav = false;
        Button btn = GetComponent<Button>();
        btn.onClick.AddListener(OnClick);
    }

    // Update is called once per frame
    void Update()
    {

    }

    void OnClick()
    {
        isFiniNav = true;
        InitPos.SetActive(true);
        FinishNavbtn.SetActive(false);
    }
}
