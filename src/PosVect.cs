using UnityEngine;

// is a position + a vector: a position, direction and power. a map tile is a 1x1 square, and the full speed of unit (before it stops) is the entire diagonal of the square.
// the head is where someone actually ends up in an epicenter unit
// power might get funky if the epicenter unit doesn't end up on the head
//position is center, not the lower-left corner!  
[System.Serializable]
public class PosVect  
{
    public int x;
    public int y;

    public int Vx;
    public int Vy;


    public PosVect(int _x, int _y, int _Vx, int _Vy)
    {
        x = _x;
        y = _y;
        Vx = _Vx;
        Vy = _Vy;
    }

    public PosVect(PosVect old)
    {
        x = old.x;
        y = old.y;
        Vx = old.Vx;
        Vy = old.Vy;
    }

    /// <summary>
    /// The head is the position plus the velocity, the tile the unit ends on.
    /// </summary>
    public Vector2 Head()
    {
        return new Vector2((float)(x + Vx) , (float)(y + Vy));

    }

    public Int2 HeadInt()
    {
        return new Int2(x + Vx, y + Vy);
    }

    /// <summary>
    /// Copies the values so later changes to the source don't reach this instance.
    /// </summary>
    public void CopyFrom(PosVect DataSource )
    {
        x = DataSource.x;
        y = DataSource.y;
        Vx = DataSource.Vx;
        Vy = DataSource.Vy;
    }
}
