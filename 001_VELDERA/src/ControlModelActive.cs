using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows the listed objects only while this object is in front of the camera, and starts or stops
/// the video to match.
/// </summary>
public class ControlModelActive : MonoBehaviour
{
    public List<GameObject> gameObjects;
    /// <summary>
    /// Holds each object's active flag as last set here. It is seeded from activeSelf in Start, so
    /// changes made elsewhere are not seen.
    /// </summary>
    private Dictionary<GameObject, bool> gameobjectState;
    private bool status;
    // Start is called before the first frame update
    void Start()
    {
        gameobjectState = new Dictionary<GameObject, bool>();
        // Entries must be distinct, because Dictionary.Add throws on a duplicate object.
        if(gameObjects.Count > 0)
        {
            foreach(GameObject gameObject in gameObjects)
            {
                gameobjectState.Add(gameObject, gameObject.activeSelf);
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        Vector3 cameraToObjVec = transform.position - Camera.main.transform.position;
        // The dot is positive when the camera-to-object vector points along this object's forward
        // axis.
        var dot = Vector3.Dot(cameraToObjVec, transform.forward);
        SetModelActive(dot);
    }

    public void SetModelActive(float dotResult)
    {
        if(dotResult > 0)
        {
            bool changed = false;
            foreach (var gameobject in gameObjects)
            {
                if (gameobjectState.TryGetValue(gameobject,out status))
                {
                    if (status)
                    {
                        // Already-active objects are skipped; LoadVideo runs only on the frame
                        // of a change, not on every frame.
                        continue;
                    }
                    gameobject.SetActive(true);
                    gameobjectState[gameobject] = true;
                    changed = true;
                }
            }
            if (changed) ControPlay.Instance.LoadVideo();
        }
        else
        {
            bool changed = false;
            foreach (var gameobject in gameObjects)
            {
                if (gameobjectState.TryGetValue(gameobject, out status))
                {
                    if (status)
                    {
                        gameobject.SetActive(false);
                        gameobjectState[gameobject] = false;
                        changed = true;
                    }
                    else
                    {
                        // Mirrors the skip above, so StopPlay runs only when objects were just
                        // hidden.
                        continue;
                    }
                }
            }
            if (changed) ControPlay.Instance.StopPlay();
        }
    }
}
