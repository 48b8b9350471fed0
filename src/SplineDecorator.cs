/*
 * On Awake, places frequency rounds of copies of each item evenly along the spline, optionally
 * turned along its direction, and parents them to this object.
 */
using UnityEngine;

public class SplineDecorator : MonoBehaviour
{
    public BezierSpline spline;

    public int frequency;

    public bool lookForward;

    public Transform[] items;

    private void Awake()
    {
        if (frequency <= 0 || items == null || items.Length == 0)
        {
            return;
        }

        // With n copies, open splines step 1/(n-1) so the last lands at t = 1; for example, 2
        // rounds of 3 items give t = 0, 0.2 … 1.
        float stepSize = frequency * items.Length;

        if (spline.Loop || stepSize == 1)
        {
            stepSize = 1f / stepSize;
        }

        else
        {
            stepSize = 1f / (stepSize - 1);
        }

        int i = 0;

        for (int p = 0; p < frequency; p++)
        {
            for (int f = 0; f < items.Length; f++, i++)
            {
                Transform item = Instantiate(items[f]);

                Vector3 position = spline.GetPoint(i * stepSize);

                item.transform.localPosition = position;

                if (lookForward)
                {
                    item.transform.LookAt(position + spline.GetDirection(i * stepSize));
                }

                item.transform.parent = transform;
            }
        }
    }
}
