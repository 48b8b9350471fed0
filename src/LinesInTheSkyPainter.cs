/*
 * Keeps one movement-line GameObject per player and unit, drawn from the unit's position to its
 * head, plus up to ten older lines per unit. DrawAllMovementLines fills the live grid at Start.
 * SaveOldMovementLine moves a live line into the history, so DestroyAllMovementLines, which
 * removes only live lines, leaves it standing until DestroyOldUnitMovementLines clears the
 * history. All player and unit data is read through MechanicsScript.Inst.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening.Core.Easing;
using UnityEngine;

public partial class LinesInTheSkyPainter : MonoBehaviour
{
    /// <summary>
    /// Indexed [player, unit]. It holds at most 4 players and 10 units each.
    /// </summary>
    public GameObject[,] UnitMovementLines = new GameObject[4, 10];
    /// <summary>
    /// Indexed [player, unit, history slot], with 10 history slots per unit.
    /// </summary>
    private GameObject[,,] OldUnitMovementLines = new GameObject[4, 10, 10];
    public void RestoreOldMovementLines()
    {
    }
    public void DestroyAllMovementLines()
    {
        for (int i = 0; i < MechanicsScript.Inst.Participants0.Players.Count; i++)
        {
            // Each player's units are scanned up to the unit count of the first player.
            for (int j = 0; j < MechanicsScript.Inst.Participants0.Players[0].Units.Length; j++)
            {
                if (UnitMovementLines[i, j] != null)
                {
                    Destroy(UnitMovementLines[i, j]);
                }
            }
        }
    }
    public void DestroyOldUnitMovementLines()
    {
        for (int j = 0; j < OldUnitMovementLines.GetLength(2); j++)
        {
            for (int i = 0; i < MechanicsScript.Inst.Participants0.Players.Count; i++)
            {
                for (int z = 0; z < MechanicsScript.Inst.Participants0.Players[0].Units.Length; z++)
                {
                    if (OldUnitMovementLines[i, z, j] != null)
                    {
                        Destroy(OldUnitMovementLines[i, z, j]);
                    }
                }
            }
        }
    }
    public bool SomeLinesAreDrawn()
    {
        bool SomeLinesAreDrawn = false;
        for (int i = 0; i < MechanicsScript.Inst.Participants0.Players.Count; i++)
        {
            for (int j = 0; j < MechanicsScript.Inst.Participants0.Players[0].Units.Length; j++)
            {
                if (UnitMovementLines[i, j] != null)
                {
                    SomeLinesAreDrawn = true;
                }
            }
        }
        return SomeLinesAreDrawn;
    }

    public IEnumerator TempYellowLine(int x1, int y1, int x2, int y2)
    {
        // The state is read before locking so that AdHocLockFinished can restore it once the 1.5
        // second hold ends.
        int LockedState = MechanicsScript.Inst.GameState0.ReadFIGHTSCENESTATE();
        MechanicsScript.Inst.GameState0.AdHocLockStarted();
        yield return new WaitForSeconds(1.5f);
        MechanicsScript.Inst.GameState0.AdHocLockFinished(LockedState);
        yield break;
    }
    /// <summary>
    /// Draws, for every existing and living unit, a line from its position to its head. The slots
    /// are written without looking at them: DestroyAllMovementLines has already emptied them.
    /// </summary>
    public void DrawAllMovementLines()
    {
        for (int i = 0; i < MechanicsScript.Inst.Participants0.Players.Count; i++)
        {
            for (int j = 0; j < MechanicsScript.Inst.Participants0.Players[i].Units.Length; j++)
            {
                Unit unit = MechanicsScript.Inst.Participants0.Players[i].Units[j];
                // Missing or dead units get no line, and their slot is left as it was.
                if (!unit.Exists || !unit.IsAlive)
                    continue;
                // The name joins player and unit indices directly, so player 1, unit 12 becomes
                // MovementLine112.
                GameObject line = new GameObject("MovementLine" + i + j);
                line.transform.parent = transform;
                LineRenderer lineRenderer = line.AddComponent<LineRenderer>();
                // The start point takes only x and y from PosVect and sets z to 0. The end is
                // HeadV3 unchanged.
                lineRenderer.SetPosition(0, new Vector3(unit.PosVect.x, unit.PosVect.y, 0f));
                lineRenderer.SetPosition(1, unit.HeadV3);
                UnitMovementLines[i, j] = line;
            }
        }
    }
    /// <summary>
    /// Moves the unit's current line into its next free old slot, so DestroyAllMovementLines
    /// leaves it standing.
    /// </summary>
    public void SaveOldMovementLine(int player, int unit)
    {
        for (int k = 0; k < OldUnitMovementLines.GetLength(2); k++)
        {
            // Takes the first empty history slot. If all ten are full, nothing moves and the line
            // stays live.
            if (OldUnitMovementLines[player, unit, k] == null)
            {
                OldUnitMovementLines[player, unit, k] = UnitMovementLines[player, unit];
                // Clearing the live slot is what keeps DestroyAllMovementLines from destroying the
                // saved line.
                UnitMovementLines[player, unit] = null;
                return;
            }
        }
    }
    public void LITSPInitializeMe()
    {
        DrawAllMovementLines();
    }
    void Start()
    {
        // Runs on the first frame, so every living unit has a line before any other call here.
        LITSPInitializeMe();
    }
}
