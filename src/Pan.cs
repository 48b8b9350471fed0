/*
 * Pans the main camera with a single-finger drag while cam.allowPinch is set, moving it against
 * the finger's motion each frame.
 */
using UnityEngine;

public class Pan : MonoBehaviour {

    public CamBehaviour cam;
    public float orthoZoomSpeed = 0.1f;        // The rate of change of the orthographic size in orthographic mode.	

	// Use this for initialization
	void Start () {
        cam = GetComponent<CamBehaviour>();
	}
	
	// Update is called once per frame
	void Update () {
        if (Input.touchCount == 1 && cam.allowPinch )
        {
            Touch touchZero = Input.GetTouch(0);

            Int2 screen = new Int2(Camera.main.pixelWidth,Camera.main.pixelHeight);
            float x = touchZero.position.x / screen.x;
            float y = touchZero.position.y / screen.y;
            x -= 0.5f;
            y -= 0.5f;
            y *= Camera.main.orthographicSize * 2;
            x *= Camera.main.orthographicSize * 2 * screen.x / screen.y;
            x += Camera.main.transform.position.x;
            y += Camera.main.transform.position.y;
            // Scales drag pixels by screen height and zoom: at 1000 pixels tall and size 5, each
            // pixel moves 0.003 * 2 * 5 = 0.03 units.
            float moveFactor = 0.003f * (screen.y / 500f) * Camera.main.orthographicSize;
            Vector2 position = touchZero.deltaPosition;
            Int2 direction = new Int2(0,0);
            if (position.x < 0) { direction.x = 1; }
            else { direction.x = -1; }
            if (position.y < 0) { direction.y = 1; }
            else { direction.y = -1; }
            // Negating the finger's delta makes the map follow the finger.
            Camera.main.transform.Translate(-position.x * moveFactor, -position.y * moveFactor, 0);
        }
	}
}
