using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FXManager : MonoBehaviour
{

    /// <summary>
    /// Draws a yellow debug line for about 1.2 s; it shows only in the Scene view.
    /// </summary>
    public IEnumerator ShootingFX(Vector2 shooter, Vector2 target)
    {
        float persist = 1.2f;
        while (persist > 0)
        {
            Debug.DrawLine(shooter, target, Color.yellow);
            yield return null;
            persist -= Time.deltaTime;
        }
    }
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
