using System;
using UnityEngine;


public class Test : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        // Exercises Split on a space-separated pair like DrawPath.DesUPload, which isover parses
        // the same way. Prints 12, then 1344.
        string str = "12 1344";
        string[] res = str.Split(' ');
        foreach (var item in res)
        {
            print(item);
        }
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
