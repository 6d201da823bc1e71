/*
 * On start, logs "return" and then "Start" to the Unity console.
 */
using UnityEngine;

public class Test111 : MonoBehaviour
{
    void Start()
    {
        Return1();        
        Debug.Log("Start");
    }
    void Return1()
    {
        Debug.Log("return");
    }
}
