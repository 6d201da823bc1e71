/*
 * Treats the direct children of this object as alternative models and shows one at a time. Start
 * shows only the first. Each click outside UI whose ray, within 100 units, hits one of the models
 * or this object itself shows the next model, wrapping after the last.
 */
using UnityEngine;
using System.Linq;
using UnityEngine.EventSystems;

public class RALRENEX_ModelSwitch : MonoBehaviour
{
    private GameObject[] models;
    private int currentIndex = 0;
    // Start is called before the first frame update
    void Start()
    {
        models = new GameObject[transform.childCount];
        for (int i = 0; i < models.Length; i++)
        {
            models[i] = transform.GetChild(i).gameObject;
            models[i].SetActive(i == 0);
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            if (EventSystem.current.IsPointerOverGameObject())
            {
                return;
            }
            Raycast();
        }
    }


    private void Raycast()
    {
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        RaycastHit hit;
        if (Physics.Raycast(ray, out hit, 100))
        {
            // The hit must be the collider's own object, so colliders deeper in a model's
            // hierarchy do not count.
            if (models.ToList().Contains(hit.collider.gameObject) || gameObject == hit.collider.gameObject)
            {
                currentIndex++;
                if (currentIndex > models.Length - 1)
                {
                    Debug.Log(currentIndex);
                    // Past the end, the index wraps: with 3 models, index 3 becomes 3 % 3 = 0.
                    currentIndex %= models.Length;
                }
                models[currentIndex].SetActive(true);
                for (int i = 0; i < models.Length; i++)
                {
                    models[i].SetActive(i == currentIndex);
                }
            }
        }
    }

}
