using UnityEngine;

/// <summary>
/// Editor-style free camera. The axes move it, middle-drag pans, the scroll wheel dollies and
/// right-drag orbits. Every rate is multiplied by Time.deltaTime, so the speeds are per second
/// rather than per frame.
/// </summary>
public class ControlCamera : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        transform.Translate(Input.GetAxis("Horizontal") * Vector3.right * Time.deltaTime * speed);
        transform.Translate(Input.GetAxis("Vertical") * Vector3.forward * Time.deltaTime * speed);
        if (Input.GetMouseButton(2))
        {
            Vector2 delta = new Vector2(Input.GetAxisRaw("Mouse X"), Input.GetAxisRaw("Mouse Y"));
            // The pan moves opposite to the mouse delta, so the scene follows the cursor.
            transform.Translate(-delta * speed * Time.deltaTime, Space.Self);
        }
        if (Mathf.Abs(Input.GetAxis("Mouse ScrollWheel")) > 0)
        {
            // transform.forward is already a world vector, so Space.World is needed here.
            // Space.Self would rotate the vector a second time.
            transform.Translate(transform.forward * zoomRate * Input.GetAxis("Mouse ScrollWheel") * Time.deltaTime, Space.World);
        }//摄像机以相机主方向的zoomRate*Input.GetAxis("Mouse ScrollWheel")
        float orbitX = Input.GetAxis("Mouse X") * orbitXSpeed;
        float orbitY = -(Input.GetAxis("Mouse Y") * orbitYSpeed);
        // The pivot is the world-space point orbitDistance in front of the camera.
        Vector3 target = transform.position + transform.forward * orbitDistance;//指定目标位置为自身向前2的位置
        if (Input.GetMouseButton(1)) //按鼠标右键的情况下才能转动视角
        {
            transform.RotateAround(target, Vector3.up, orbitX * Time.deltaTime);//围绕着当前相机的目标位置，沿世界up方向
            transform.RotateAround(target, transform.right, orbitY * Time.deltaTime);//沿自身right方向/x轴
        }
    }

    [SerializeField] private float speed = 5; // movement speed
    [SerializeField] private float zoomRate = 40.0f;

    [SerializeField] private float orbitXSpeed = 400.0f;     // speed of horizontal orbit
    [SerializeField] private float orbitYSpeed = 400.0f;     // speed of vertical orbit
    [SerializeField] private float orbitDistance = 2.0f;    // distance to orbit along forward axis
}
