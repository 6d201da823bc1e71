using Model.UI;
using UnityEngine;

/// <summary>
/// Empty behaviour. Both Unity callbacks do nothing.
/// </summary>
public class Loading : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
