/*
 * Hides the inputs, the navigation button and the minimap at start, and on click shows the inputs
 * and navigation button. A click also raises selectDestination, which AppController reads to show
 * the minimap.
 */
using UnityEngine;
using UnityEngine.UI;

public class SelectDestinationButton : MonoBehaviour
{
    public static bool selectDestination = false;
    public GameObject StartInput;
    public GameObject DestiantionInput;
    public GameObject Realtime;
    public GameObject Minimap;

    // Start is called before the first frame update
    void Start()
    {

        StartInput.SetActive(false);
        DestiantionInput.SetActive(false);
        Realtime.SetActive(false);
        Minimap.SetActive(false);
        Button btn = GetComponent<Button>();
        btn.onClick.AddListener(OnClick);
    }

    // Update is called once per frame
    void Update()
    {

    }

    void OnClick()
    {
        selectDestination = true;
        StartInput.SetActive(true);
        DestiantionInput.SetActive(true);
        Realtime.SetActive(true);
    }
}
