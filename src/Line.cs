/*
 * Holds two public endpoints, p0 and p1, of one line segment.
 */
using UnityEngine;

public class Line : MonoBehaviour
{
    public Vector3 p0;
    public Vector3 p1;
}
