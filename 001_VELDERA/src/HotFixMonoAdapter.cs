/*
 * Inspector data naming the model id, namespace and class that HotFixClass binds on this
 * GameObject.
 */
using ILRuntime.CLR.TypeSystem;
using ILRuntime.Runtime.Intepreter;
using UnityEngine;

public class HotFixMonoAdapter : MonoBehaviour
{
    public string modelID = "";

    public string nameSpace = "nameSpace";

    public string className = "className";
}
