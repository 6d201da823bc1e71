/*
 * Declares a MonoBehaviour with no fields or methods.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.Android;
using UnityEngine.iOS;

public class SaveToPhoto : MonoBehaviour
{
}
