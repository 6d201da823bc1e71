/*
 * Spawns prefab markers on the AR floor along the points DrawPath supplies, then keeps them at the
 * lowest plane height detected. StartPlaneCheck must run before DrawPath raises its flag, because
 * it creates the plane list that Update reads. OnPlaneChanged stores and hides each added plane,
 * lowers starty when a plane center is lower, and sets planeUpdate. Update spawns one anchored
 * marker per point, then clears DrawPath's flag; when planeUpdate is set, it moves every marker to
 * starty.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.XR.ARFoundation;

public class arplanetest : MonoBehaviour
{
    public GameObject spawnPrefab;      //生成物体的预制件 
    public GameObject terminalPrefab;
    private GameObject spawnedObject = null;
    /// <summary>
    /// Every spawned marker. GetGameObjects returns this same list instance, so callers see later
    /// additions.
    /// </summary>
    private List<GameObject> gameObjects = new List<GameObject>();

    protected static arplanetest m_Instance;
    /// <summary>
    /// Searches the scene for an instance on first access and caches it in m_Instance.
    /// </summary>
    public static arplanetest Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = FindObjectOfType<arplanetest>();
            }
            return m_Instance;
        }
    }

    public List<GameObject> GetGameObjects()
    {
        return gameObjects;
    }
    
    private void Start()
    {

    }

    private float timer = 2f;

    private ARPlaneManager m_aRPlaneManager;
    private List<ARPlane> m_aRPlane;
    /// <summary>
    /// Lowest plane center Y seen so far. It starts at 0, so only planes centered below 0 lower it;
    /// until then, markers use the latest plane's center Y.
    /// </summary>
    private float starty = 0f;
    private bool planeUpdate = false;
    public void StartPlaneCheck()
    {
        m_aRPlaneManager = this.GetComponent<ARPlaneManager>();
        m_aRPlane = new List<ARPlane>();
        m_aRPlaneManager.planesChanged += OnPlaneChanged;
    }

    private void Update()
    {
        if (DrawPath.Instance.getValues())
        {
            if (m_aRPlane.Count > 0)
            {
                ARPlane arPlane = m_aRPlane[m_aRPlane.Count - 1];
                Vector3 centerVal = arPlane.center;

                for (int i = 0; i < DrawPath.Instance.GetVector3().Count; i++)
                {
                    if (i != DrawPath.Instance.GetVector3().Count - 1)
                    {
                        // 2. 起始point与结束point计算二维平面上的夹角
                        float angleDeg = Mathf.Atan2(DrawPath.Instance.GetVector3()[i + 1].z - DrawPath.Instance.GetVector3()[i].z, DrawPath.Instance.GetVector3()[i + 1].x - DrawPath.Instance.GetVector3()[i].x) / Mathf.PI * 180;
                        Debug.Log(angleDeg);
                        // Atan2(dz, dx) is counterclockwise from +x seen from above, while Unity's
                        // Y rotation turns clockwise, hence the negation. A next point at +z gives
                        // 90°, so the rotation is -90° and the prefab's +x axis points at it.
                        Quaternion rotation = Quaternion.Euler(0, -angleDeg, 0);

                        Vector3 tempVector = DrawPath.Instance.GetVector3()[i];

                        Vector3 positionXZ = new Vector3(tempVector.x, centerVal.y, tempVector.z);

                        GameObject spawnedObject = GameObject.Instantiate(spawnPrefab, positionXZ, rotation);
                        spawnedObject.AddComponent<ARAnchor>();      //这是添加固定锚点 可以提高AR的稳定性，使物体不漂移
                        gameObjects.Add(spawnedObject);
                    }
                    else
                    {
                        // The final point gets terminalPrefab with no rotation, since it has no
                        // following point to face.
                        Quaternion rotation = Quaternion.Euler(0, 0, 0);

                        Vector3 tempVector = DrawPath.Instance.GetVector3()[i];

                        Vector3 positionXZ = new Vector3(tempVector.x, centerVal.y, tempVector.z);

                        GameObject spawnedObject = GameObject.Instantiate(terminalPrefab, positionXZ, rotation);
                        spawnedObject.AddComponent<ARAnchor>();      //这是添加固定锚点 可以提高AR的稳定性，使物体不漂移
                        gameObjects.Add(spawnedObject);
                    }
                }

                // Clearing the flag stops the same path from being spawned again on the next
                // frame.
                DrawPath.Instance.setValues(false);
            }
        }

        if (planeUpdate)
        {
            foreach (GameObject marker in gameObjects)
            {
                // Only Y changes, so each marker keeps its path position and drops to the new
                // lowest plane.
                marker.transform.position = new Vector3(marker.transform.position.x, starty, marker.transform.position.z);
            }

            planeUpdate = false;
        }
    }

    private void OnPlaneChanged(ARPlanesChangedEventArgs arg)
    {
        for (int i = 0; i < arg.added.Count; i++)
        {
            // Once 50 planes are stored, the list is emptied before the next add, so it never
            // exceeds 50.
            if (m_aRPlane.Count >= 50)
            {
                m_aRPlane.Clear();
            }
            m_aRPlane.Add(arg.added[i]);
            arg.added[i].gameObject.SetActive(false);

            Vector3 centerVal = arg.added[i].center;
            if (centerVal.y < starty)
            {
                starty = centerVal.y;
                planeUpdate = true;
            }
        }
    }
}
