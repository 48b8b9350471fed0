using UnityEngine;

public class Player
{
    public PlayerColorEnum color;
    public bool Exists;
    public string Name;
    public bool IsHuman;
    public Unit[] Units = new Unit[10];

    public Player(bool _Exists, string _Name, bool _IsHuman, int numberOfUnits, PlayerColorEnum _color)
    {
        Name = _Name;
        Exists = _Exists;
        IsHuman = _IsHuman;
        color = _color;

        // Replaces the 10-slot default with numberOfUnits placeholders that don't exist yet, so
        // the array never holds null.
        Units = new Unit[numberOfUnits];
        for (int u = 0; u < Units.Length; u++)
        {
            Units[u] = new Unit(false, "Temp", new PosVect(-1,-1,-1,-1), 2, 3f,1f, 90f, new Weapon[] { new Weapon(false, -1, -1, -1, -1, -1) }, UnitClassEnum.LIGHT);
        }

        // not in this declaration: standard unitsand standard HP and setting the units in the level info scripts.
    }
}
