/*
 * Moves this object along a spline each frame, taking duration seconds per pass: Once stops at the
 * end, Loop wraps to the start, and any other mode bounces back and forth. Until the first pass
 * ends it faces along the spline with +Z as up. After that it faces the point given by its unit's
 * head plus velocity.
 */
using UnityEngine;

public class SplineWalker : MonoBehaviour
{
    public UnitDisplay unitDisplay;

    public BezierSpline spline;

    public float duration;

    public bool lookForward;

    public SplineWalkerMode mode;

    public float progress;

    public ParticleSystem dust;
    private ParticleSystem.EmissionModule em;

    public bool finished = false;

    public bool goingForward = true;

    public Vector3 worldUp;

    private void Start()
    {
        em = dust.emission;
    }

    void Update()
    {
        if (spline == null)
        {
            return;
        }

        if (goingForward)
        {
            progress += Time.deltaTime / duration;

            if (progress > 1f)
            {
                // This is set on the first overshoot in every mode and never cleared here, so the
                // switch in facing below is permanent.
                finished = true;

                if (mode == SplineWalkerMode.Once)
                {

                    progress = 1f;
                }

                else if (mode == SplineWalkerMode.Loop)
                {
                    progress -= 1f;
                }

                else
                {
                    // Reflects the overshoot: progress 1.1 becomes 0.9 and the walker runs
                    // backwards, and dropping below zero reflects the same way.
                    progress = 2f - progress;

                    goingForward = false;
                }
            }
        }

        else
        {
            progress -= Time.deltaTime / duration;

            if (progress < 0f)
            {
                progress = -progress;

                goingForward = true;
            }
        }

        Vector3 position = spline.GetPoint(progress);

        transform.localPosition = position;

        if (lookForward && !finished)
        {
            Vector3 direction = position + spline.GetDirection(progress);
            transform.LookAt(direction, new Vector3(0, 0, 1));
        }

        if (finished)
        {

            transform.LookAt(new Vector3(unitDisplay.unitData.HeadV3.x + unitDisplay.unitData.PosVect.Vx, unitDisplay.unitData.HeadV3.y + unitDisplay.unitData.PosVect.Vy, 0),new Vector3(0,0,1));
        }
    }
}
