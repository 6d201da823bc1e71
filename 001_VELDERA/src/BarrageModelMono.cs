using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds the two looks toggled by tapping: one while comments show, two while hidden.
/// </summary>
public class BarrageModelMono : MonoBehaviour
{
    public GameObject one;
    public GameObject two;

    // Start is called before the first frame update
    void Start()
    {
    }
}
