/*
 * Plain data for one weapon slot. The constructor sets availability, range, firepower and three
 * angles. firedThisTurn is not set there, so it starts false.
 */
using UnityEngine;

public class Weapon
{
    public bool Available;
    public float Range;
    public int Firepower;
    public float Angle;
    public float DispersionAngle;
    public float DirectionAngle;

    public bool firedThisTurn;

    public Weapon(bool _Available, float _Range, int _Firepower, float _Angle, float _DispersionAngle, float _DirectionAngle)
    {
        Available = _Available;
        Range = _Range;
        Firepower = _Firepower;
        Angle = _Angle;
        DispersionAngle = _DispersionAngle;
        DirectionAngle = _DirectionAngle;
    }
}
