using UnityEngine;
/// <summary>
/// No behaviour; both Unity message methods are empty.
/// </summary>
public class EnumHelper : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
