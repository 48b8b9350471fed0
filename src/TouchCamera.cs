/*
 * Moves and zooms its own camera from touches. One finger drags the view, two fingers pinch-zoom
 * around their midpoint, and LateUpdate keeps zoom between minZoom and maxZoom and the view inside
 * a mapX by mapY rectangle centered on the origin. oldTouchPositions holds the previous frame's
 * touches and also marks the mode: both null means no touch, only the first set means dragging,
 * and both set means pinching.
 */
using UnityEngine;





public class TouchCamera : MonoBehaviour
{

    private Vector2?[] oldTouchPositions = {
		null,
		null
	};
    private Vector2 oldTouchVector;
    private float oldTouchDistance;
    public float mapX = 100;
    public float mapY = 100;
    private float maxZoom = 5.2f;
    private float minZoom = 3.7f;
    private Camera myCam;
    public float minX;
    public float maxX;
    public float minY;
    public float maxY;

    // Use this for initialization
    void Start()
    {
        myCam = GetComponent<Camera>();
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.touchCount == 0)
        {
            oldTouchPositions[0] = null;
            oldTouchPositions[1] = null;
        }
        else
        {
            if (Input.touchCount == 1)
            {
                // A new drag, or a drop from two fingers to one, only records an anchor, so the
                // camera does not jump on that frame.
                if (oldTouchPositions[0] == null || oldTouchPositions[1] != null)
                {
                    oldTouchPositions[0] = Input.GetTouch(0).position;
                    oldTouchPositions[1] = null;
                }
                else
                {
                    Vector2 newTouchPosition = Input.GetTouch(0).position;

                    // The screen height spans twice orthographicSize, so pixels times size /
                    // pixelHeight * 2 gives world units.
                    transform.position += transform.TransformDirection(((Vector2)(oldTouchPositions[0] - newTouchPosition) * myCam.orthographicSize / (float)myCam.pixelHeight) * 2f);

                    oldTouchPositions[0] = newTouchPosition;
                }

            }
            else
            {
                // The first frame of a pinch only records both touches and their distance.
                if (oldTouchPositions[1] == null)
                {
                    oldTouchPositions[0] = Input.GetTouch(0).position;
                    oldTouchPositions[1] = Input.GetTouch(1).position;
                    oldTouchVector = (Vector2)(oldTouchPositions[0] - oldTouchPositions[1]);
                    oldTouchDistance = oldTouchVector.magnitude;
                }
                else
                {
                    Vector2 screen = new Vector2(myCam.pixelWidth, myCam.pixelHeight);

                    Vector2[] newTouchPositions = {
					Input.GetTouch(0).position,
					Input.GetTouch(1).position
				};
                    Vector2 newTouchVector = newTouchPositions[0] - newTouchPositions[1];
                    float newTouchDistance = newTouchVector.magnitude;

                    // (sum of touches - screen) * size / height is the midpoint's world offset
                    // from the view center. Adding the old offset, rescaling the size, then
                    // subtracting the new offset keeps the world point under the fingers fixed.
                    transform.position += transform.TransformDirection((Vector2)((oldTouchPositions[0] + oldTouchPositions[1] - screen) * myCam.orthographicSize / screen.y));
                    // Spreading the fingers to twice their distance halves the size, zooming in.
                    myCam.orthographicSize *= oldTouchDistance / newTouchDistance;
                    myCam.orthographicSize = Mathf.Clamp(myCam.orthographicSize, minZoom, maxZoom);
                    transform.position -= transform.TransformDirection((newTouchPositions[0] + newTouchPositions[1] - screen) * myCam.orthographicSize / screen.y);

                    oldTouchPositions[0] = newTouchPositions[0];
                    oldTouchPositions[1] = newTouchPositions[1];
                    oldTouchVector = newTouchVector;
                    oldTouchDistance = newTouchDistance;
                }
                // Clamps right after a pinch step, in addition to the LateUpdate call Unity makes
                // each frame.
                LateUpdate();
            }
        }
    }

    void LateUpdate()
    {
        myCam.orthographicSize = Mathf.Clamp(myCam.orthographicSize, minZoom, maxZoom);
        float height = myCam.orthographicSize;
        float width = height * Screen.width/Screen.height;
        // The center may move only as far as keeps a half-width or half-height inside the map:
        // with mapX 100, size 5 and a 16:9 screen, the half-width is about 8.9, so x stays within
        // about -41.1 to 41.1.
        minX = width - mapX / 2f;
        maxX = mapX / 2f - width;
        minY = height - mapY / 2f;
        maxY = mapY / 2f - height;
        Vector3 newPosition = transform.position;
        newPosition.x = Mathf.Clamp(newPosition.x, minX, maxX);
        newPosition.y = Mathf.Clamp(newPosition.y, minY, maxY);
        transform.position = newPosition;
    }

}
