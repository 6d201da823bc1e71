// Stand-in for the Reporter log-viewer asset: a component kept in the scene that the app only enables and disables.
using UnityEngine;

public class Reporter : MonoBehaviour
{
}
