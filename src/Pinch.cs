using UnityEngine;

/// <summary>
/// Two-finger pinch zoom, gated by cam.allowPinch like Pan.
/// </summary>
public class Pinch : MonoBehaviour {

    public CamBehaviour cam;
    private float orthoZoomSpeed;        // The rate of change of the orthographic size in orthographic mode.	

    // Use this for initialization
    void Start()
    {
        cam = GetComponent<CamBehaviour>();
    }

    // Update is called once per frame
    void Update()
    {
        // Recomputed every frame so zoom speed follows the current pixel height; 1000 px gives
        // 0.1.
        orthoZoomSpeed = 0.05f * (Camera.main.pixelHeight / 500f);
        if (Input.touchCount == 2 && cam.allowPinch)
        {
            // Store both touches.
            Touch touchZero = Input.GetTouch(0);
            Touch touchOne = Input.GetTouch(1);

            // Find the position in the previous frame of each touch.
            Vector2 touchZeroPrevPos = touchZero.position - touchZero.deltaPosition;
            Vector2 touchOnePrevPos = touchOne.position - touchOne.deltaPosition;

            // Find the magnitude of the vector (the distance) between the touches in each frame.
            float prevTouchDeltaMag = (touchZeroPrevPos - touchOnePrevPos).magnitude;
            float touchDeltaMag = (touchZero.position - touchOne.position).magnitude;

            // Find the difference in the distances between each frame.
            float deltaMagnitudeDiff = prevTouchDeltaMag - touchDeltaMag;

            // ... change the orthographic size based on the change in distance between the touches.
            float orthographic = Camera.main.orthographicSize + deltaMagnitudeDiff * orthoZoomSpeed;

            // Keep the orthographic size within the zoom limits.
            orthographic = Mathf.Clamp(orthographic, 4f, 15f);

            Vector3 oldPos = Camera.main.transform.position;
            
            Camera.main.orthographicSize =orthographic;
        }
    }
}
