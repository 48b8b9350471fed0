using UnityEngine;

// a PosBool is a tile plus a true or false if something is on it -- basically a2d array element, for the way I coded it back last night
public class PosBool 
{
    public int x;
    public int y;
    public bool b;
    public TileLockEnum reason;
    public Int2 CollidedUnitIndexes;
    public Int2 CollisionLocation;

    /// <summary>
    /// The sentinel defaults stand for no collided unit and no collision point. Check them before
    /// using these fields.
    /// </summary>
    public PosBool(int _x, int _y, bool _b)
    {
        x = _x;
        y = _y;
        b = _b;
        CollidedUnitIndexes = new Int2(-1, -1);
        CollisionLocation = new Int2(-100000, -100000);
    }

    public Int2 IntVer
    {
        get { return new Int2(x, y); }
    }

    public Vector3 V3
    {
        get { return new Vector3((float)x, (float)y, 0); }
    }
}
