/*
 * Static helpers for turn bookkeeping: stepping a pair of indexes with wraparound, counting living
 * units per player or across all participants, and deriving a trail duration from the whole match.
 */
using UnityEngine;

public static class ActivityHelper
{
    /// <summary>
    /// Both bounds are inclusive. u advances first, and only when u is already at or above uMax
    /// does it wrap to 0 and carry into p, which wraps the same way. Example: (3,1,3,2) gives
    /// [0,2], and (3,2,3,2) gives [0,0].
    /// </summary>
    public static int[] IncrementedWithinBonds(int _u, int _p, int uMax, int pMax)
    {
        int[] indexes = new int[2];
        int u = 0;
        int p = 0;

        u = _u;
        p = _p;


        if (u < uMax)
        {
            u++;
        }
        else
        {
            u = 0;
            if (p < pMax)
            {
                p++;
            }
            else
            {
                p = 0;
            }
        }

        indexes[0] = u;
        indexes[1] = p;


        return indexes;
    }

    public static  int CountAliveUnits(Player _Player)
    {
        int output = 0;
        for (int u=0; u<_Player.Units.Length; u++)
        {
            // A unit counts only when it both exists and is alive.
            if (_Player.Units[u].Exists && _Player.Units[u].IsAlive)
                output++;
        }

        return output;
    }

    public static int CountPlayersWithAliveUnits(Participants _Participants)
    {
        int output = 0;
        for (int p = 0; p < _Participants.Players.Count; p++)
        {
            if (CountAliveUnits(_Participants.Players[p]) > 0)
                output++;
        }

        return output;
    }

    /// <summary>
    /// Each existing living unit adds 0.5, and each human player adds twice their unit array
    /// length. Example: a human player with 4 units, 3 alive, gives 1.5 + 8 = 9.5, then ×7 = 66.5.
    /// </summary>
    public static  float TrailRendererDuration()
    {
        float output = 0;

        foreach (Player _Player in MechanicsScript.Inst.Participants0.Players)
        {
            foreach (Unit _Unit in _Player.Units)
            {
                if (_Unit.IsAlive && _Unit.Exists)
                    output = output + .5f;
            }
            if (_Player.IsHuman)
            {
                output = output + (_Player.Units.Length * 2);
            }
        }
        output = output * 7f; //height of quad (2) * number of particle loops (3.5) = 7
        return output;
    }

}
