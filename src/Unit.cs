/*
 * One unit's state: class, existence and life flags, position vector, speed and turn limits,
 * weapons, owner, and display link. It also holds a list of tiles reserved for next turn's escape.
 * The constructor always builds four placeholder weapons and then copies the supplied weapon
 * values over them. The head helpers add the vector to the position.
 */
using System.Collections.Generic;
using UnityEngine;

public class Unit
{
    public UnitClassEnum unitClass;
    public bool Exists;
    public bool IsAlive;
    public string Type;
    public PosVect PosVect;
    public int HitPoints;
    public float MaxSpeed;
    public float MinSpeed;
    public float MaxTurnAngle;
    public int ShotsThisTurn;
    public Int2 TargetIndexes;
    public  UnitDisplay display;
    public Player owner;
    public int targetWeaponIndex;
    public bool undoThisTurn;
    /// <summary>
    /// TileReserved and RemoveReservedTile match entries by coordinates, since Int2 is a class
    /// compared by reference.
    /// </summary>
    public List<Int2> nextTurnEscapeTiles = new List<Int2>();

    public Weapon[] Weapons = new Weapon[4];

    public Unit(bool _Exists, string _Type, PosVect _PosVect, int _HitPoints, float _MaxSpeed, float _MinSpeed,float _MaxTurnAngle, Weapon[] _Weapons, UnitClassEnum _unitClass)
    {

        Exists = _Exists;
        IsAlive = true;
        Type = _Type;
        PosVect = _PosVect;
        HitPoints = _HitPoints;
        MaxSpeed = _MaxSpeed;
        MinSpeed = _MinSpeed;
        MaxTurnAngle = _MaxTurnAngle;
        ShotsThisTurn = 0;
        TargetIndexes = new Int2(-1, -1);
        unitClass = _unitClass;

        // Every slot is first filled with an unavailable placeholder using -1 values. Slots past
        // the supplied count keep it. Example: one supplied weapon fills slot 0, and slots 1 to 3
        // stay placeholders. At most four supplied weapons fit.
        for (int W = 0; W < Weapons.Length; W++)
        {
            Weapons[W] = new Weapon( false, -1, -1, -1, -1, -1);
        }

        if (_Weapons != null)
        {
            for (int W = 0; W < _Weapons.Length; W++)
            {
                // Values are copied field by field, so the unit never shares the passed Weapon
                // objects. firedThisTurn is not copied and starts false.
                Weapons[W].Available = _Weapons[W].Available;
                Weapons[W].Range = _Weapons[W].Range;
                Weapons[W].Firepower = _Weapons[W].Firepower;
                Weapons[W].Angle = _Weapons[W].Angle;
                Weapons[W].DispersionAngle = _Weapons[W].DispersionAngle;
                Weapons[W].DirectionAngle = _Weapons[W].DirectionAngle;
            }
        }
               
    }

    /// <summary>
    /// The head is the position plus the vector. Example: position (2,3) with vector (1,-1) gives
    /// (3,2).
    /// </summary>
    public Vector2 Head()
    {
        return new Vector2((float)(PosVect.x + PosVect.Vx), (float)(PosVect.y + PosVect.Vy));
    }

    public Int2 HeadInt()
    {
        return new Int2(PosVect.x + PosVect.Vx, PosVect.y + PosVect.Vy);
    }

    public Vector3 HeadV3
    {
        get { return new Vector3((float)(PosVect.x + PosVect.Vx), (float)(PosVect.y + PosVect.Vy), 0f);}
    }

    public bool TileReserved(PosBool tile)
    {
        return TileReserved(new Int2(tile.x, tile.y));
    }
   
    public bool TileReserved(Int2 tile)
    {
        for (int t = 0; t < nextTurnEscapeTiles.Count; t++)
        {
            if (nextTurnEscapeTiles[t].x == tile.x &&
                nextTurnEscapeTiles[t].y == tile.y)
                return true;
        }
             return false;
    }

    public void RemoveReservedTile(PosBool tile)
    {
        RemoveReservedTile(new Int2(tile.x, tile.y));
    }

    /// <summary>
    /// Only the first matching entry is removed, so any duplicates remain.
    /// </summary>
    public  void RemoveReservedTile(Int2 tile)
    {
        for (int t = 0; t < nextTurnEscapeTiles.Count; t++)
        {
            if (nextTurnEscapeTiles[t].x == tile.x &&
                nextTurnEscapeTiles[t].y == tile.y)
            {
                nextTurnEscapeTiles.RemoveAt(t);
                return;
            }
        }
    }

    public override string ToString()
    {
        // Needs display to be set. The output looks like the object name followed by "3 2".
        return  display.gameObject.name + " " + PosVect.HeadInt().ToString();
    }

}
