/*
 * Mutable integer pair. ToString separates the values with a space, and V2 and V3 convert to
 * floats with z set to 0. As a class, it compares by reference.
 */
using UnityEngine;

 // an integer 2 class
public class Int2
{
    public int x;
    public int y;

    public Int2( int _x, int _y)
    {
        x = _x;
        y = _y;
    }

    public override string ToString()
    {
        return x.ToString() + " " + y.ToString();
    }

    public Vector2 V2
    {
        get { return new Vector2((float)x, (float)y); }
    }

    public Vector3 V3
    {
        get { return new Vector3((float)x, (float)y, 0); }
    }
}
