/*
 * Spawns one avatar per unit from per-class prefabs, keeps a player-by-unit grid of those avatars,
 * and animates them toward game-state positions. PSMInitializeMe fills UnitsToManage and links
 * each unit to its display, then SetPositionsAndRotations starts a movement coroutine for a unit
 * whose avatar is away from its head position. The movement coroutines hold
 * GameLockedDueToMovement for their whole run and wait on the walker's progress, so only one
 * movement runs at a time through the two public entry points. RemoveDead hides dead avatars and
 * counts each kill or loss once through killedUnits.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlanesSpriteManager : MonoBehaviour
{
    public List<Sprite> sprites = new List<Sprite>();
    /// <summary>
    /// Indexed [player, unit]; the loops below assume at most 4 players with at most 10 units each,
    /// or the indexing throws.
    /// </summary>
    public UnitDisplay[,] UnitsToManage = new UnitDisplay[4, 10]; // dump for spawned avatars

    /// <summary>
    /// Units whose death was already handled, so repeated RemoveDead calls play the explosion and
    /// update BattleSummary once per unit.
    /// </summary>
    public List<Unit> killedUnits = new List<Unit>();

    /// <summary>
    /// Normal move: takes the lock, turns dust on, adds a Bezier point at the unit's head and waits
    /// until the walker passes 0.99 progress. Any check of the lock made after StartCoroutine
    /// returns sees it set, because the coroutine runs up to its first yield at once.
    /// </summary>
    private IEnumerator MoveSlowly(int PlayerIndex, int UnitIndex)
    {
        MechanicsScript.Inst.GameState0.GameLockedDueToMovement = true;

        Unit u = MechanicsScript.Inst.Participants0.Players[PlayerIndex].Units[UnitIndex];
        ParticleSystem.EmissionModule em = u.display.walker.dust.emission;
        // Dust runs at 10 per second while moving and drops to 0 at the end; the emission module
        // is a handle onto the particle system, so setting rate takes effect directly.
        em.rate = 10f;
        yield return new WaitForSeconds(0.1f);
        u.display.AddPointBezier(u.HeadInt());
        // Waits frame by frame; progress has to exceed 0.99, and the lock stays set until it does.
        while (u.display.walker.progress <= 0.99f)
        {
            yield return null;
        }
        yield return null; //As part of better understanding bezier movement
        em.rate = 0f;
        MechanicsScript.Inst.GameState0.GameLockedDueToMovement = false;
        // Called after the lock is cleared, with both collision flags as they stand when the move
        // ends.
        MechanicsScript.Inst.GameState0.MovementIsDone(MechanicsScript.Inst.PointCollisionWillHappen, MechanicsScript.Inst.TerrainCollisionWillHappen);
    }

    /// <summary>
    /// Same sequence as MoveSlowly, but the Bezier target is TerrainCrashPoint at z = 0 instead of
    /// the unit's head.
    /// </summary>
    private IEnumerator MoveSlowlyTerrainCrash(int PlayerIndex, int UnitIndex)
    {
        MechanicsScript.Inst.GameState0.GameLockedDueToMovement = true;

        Unit u = MechanicsScript.Inst.Participants0.Players[PlayerIndex].Units[UnitIndex];
        Vector3 TargetPosition = new Vector3(MechanicsScript.Inst.TerrainCrashPoint.x, MechanicsScript.Inst.TerrainCrashPoint.y, 0f);
        ParticleSystem.EmissionModule em = u.display.walker.dust.emission;
        em.rate = 10f;
        yield return new WaitForSeconds(0.1f);
        u.display.AddPointBezier(TargetPosition);
        while (u.display.walker.progress <= 0.99f)
        {
            yield return null;
        }
        yield return null; //As part of better understanding bezier movement
        em.rate = 0f;
        MechanicsScript.Inst.GameState0.GameLockedDueToMovement = false;
        MechanicsScript.Inst.GameState0.MovementIsDone(MechanicsScript.Inst.PointCollisionWillHappen, MechanicsScript.Inst.TerrainCollisionWillHappen);
    }
    /// <summary>
    /// Plays the last move backward: runs the walker in reverse until progress falls below 0.03,
    /// then snaps the avatar to PosVect plus its velocity, e.g. x = 3 and Vx = 2 give 5. The path,
    /// this unit's movement line and UndoInProgress are cleaned up before the lock is released;
    /// MovementIsDone is not called here.
    /// </summary>
    private IEnumerator MoveSlowlyUndoMove(int PlayerIndex, int UnitIndex)
    {
        MechanicsScript.Inst.GameState0.GameLockedDueToMovement = true;
        Vector3 OldPosition = new Vector3(0f, 0f, 0f);
        Vector3 TargetPosition = new Vector3(0f, 0f, 0f);

        OldPosition = UnitsToManage[PlayerIndex, UnitIndex].transform.position;
        TargetPosition.x = MechanicsScript.Inst.Participants0.Players[PlayerIndex].Units[UnitIndex].PosVect.x + MechanicsScript.Inst.Participants0.Players[PlayerIndex].Units[UnitIndex].PosVect.Vx;
        TargetPosition.y = MechanicsScript.Inst.Participants0.Players[PlayerIndex].Units[UnitIndex].PosVect.y + MechanicsScript.Inst.Participants0.Players[PlayerIndex].Units[UnitIndex].PosVect.Vy;
        MechanicsScript.Inst._PositionMarker.HideMarkers();
        Unit u = MechanicsScript.Inst.Participants0.Players[PlayerIndex].Units[UnitIndex];
        u.undoThisTurn = true;
        yield return null;
        u.display.walker.goingForward = false;
        u.display.walker.enabled = true;
        // The walker stops short of 0, so the snap below puts the avatar exactly at
        // TargetPosition.
        while (u.display.walker.progress >= 0.03f)
        {
            yield return null;
        }
        u.display.walker.enabled = false;
        u.display.transform.position = TargetPosition;
        yield return null; //As part of better understanding bezier movement
        // Read before the path component is destroyed on the next line.
        u.display.lastKnownBezierModifier = u.display.myPath.GetControlPoint(1);
        Destroy(u.display.myPath);
        MechanicsScript.Inst.UpdateMarkers();
        Destroy(MechanicsScript.Inst._LinesInTheSkyPainter.UnitMovementLines[PlayerIndex, UnitIndex]);
        MechanicsScript.Inst._BackupFUM.UndoInProgress = false;
        MechanicsScript.Inst.GameState0.GameLockedDueToMovement = false;
    }


    /// <summary>
    /// Checks each living unit and starts a move for one whose avatar is not at HeadV3, unless a
    /// move already holds the lock. StartCoroutine runs the move up to its first yield at once,
    /// which sets the lock, so later units in the same scan are skipped: at most one move starts
    /// per call.
    /// </summary>
    public void SetPositionsAndRotations()

    {
        Vector3 tempPos = new Vector3(0f, 0f, 0f);
        for (int i = 0; i < MechanicsScript.Inst.Participants0.Players.Count; i++)
        {
            for (int j = 0; j < MechanicsScript.Inst.Participants0.Players[i].Units.Length; j++)
            {
                if (MechanicsScript.Inst.Participants0.Players[i].Units[j] != null)
                {
                    if (MechanicsScript.Inst.Participants0.Players[i].Units[j].IsAlive)
                    {
                        tempPos = MechanicsScript.Inst.Participants0.Players[i].Units[j].HeadV3;
                        if (UnitsToManage[i, j] != null && UnitsToManage[i, j].transform.position != tempPos && !MechanicsScript.Inst.GameState0.GameLockedDueToMovement)
                        {
                            UnitsToManage[i, j].trail.time = ActivityHelper.TrailRendererDuration();
                            // TerrainCollisionWillHappen picks the crash point as the target
                            // instead of the head.
                            if (!MechanicsScript.Inst.TerrainCollisionWillHappen)
                            {
                                StartCoroutine(MoveSlowly(i, j));
                            }
                            else
                            {
                                StartCoroutine(MoveSlowlyTerrainCrash(i, j));
                            }
                        }
                    }
                }
            }
        }
    }


    /// <summary>
    /// Undo is only for the active player's active unit, and is ignored while a movement holds the
    /// lock or no avatar exists for it.
    /// </summary>
    public void SetPositionsAndRotationsUndoMove()

    {
        int PlayerIndex = MechanicsScript.Inst.ActivePlayerNumber;
        int UnitIndex = MechanicsScript.Inst.ActiveUnitNumber;
        if (UnitsToManage[PlayerIndex, UnitIndex] != null && !MechanicsScript.Inst.GameState0.GameLockedDueToMovement)
        {
            StartCoroutine(MoveSlowlyUndoMove(MechanicsScript.Inst.ActivePlayerNumber, MechanicsScript.Inst.ActiveUnitNumber));
        }
    }

    /// <summary>
    /// Must be run with StartCoroutine; RemoveDead runs after a 1.5 s wait.
    /// </summary>
    public IEnumerator DelayedRemoveDead()
    { yield return new WaitForSeconds(1.5f); RemoveDead(); }
    /// <summary>
    /// Hides each unit that Exists but is not alive by turning off its collider and sprite, which
    /// repeats on every call. Explosion, sound and the BattleSummary count happen only the first
    /// time a unit is seen dead: a human-owned unit adds to losses, any other to kills.
    /// </summary>
    public void RemoveDead()
    {
        for (int i = 0; i < MechanicsScript.Inst.Participants0.Players.Count; i++)
        {
            for (int j = 0; j < MechanicsScript.Inst.Participants0.Players[i].Units.Length; j++)
            {
                if (MechanicsScript.Inst.Participants0.Players[i].Units[j].Exists && !MechanicsScript.Inst.Participants0.Players[i].Units[j].IsAlive)
                {
                    UnitsToManage[i, j].myCollider.enabled = false;
                    UnitsToManage[i, j].spriteRenderer.enabled = false;
                    // In fight-scene states 10 or 11 every targeting cone is detached, not only
                    // ones tied to this unit.
                    if (MechanicsScript.Inst.GameState0.ReadFIGHTSCENESTATE() == 11 || MechanicsScript.Inst.GameState0.ReadFIGHTSCENESTATE() == 10)
                    {
                        for (int k = 0; k < MechanicsScript.Inst.targetingCones.Count; k++)
                        {
                            MechanicsScript.Inst.targetingCones[k].Deattach();
                        }
                    }
                    if (!killedUnits.Contains(UnitsToManage[i, j].unitData))
                    {
                        killedUnits.Add(UnitsToManage[i, j].unitData);
                        AudioManager.Me.Play(AudioClipEnum.EXPLOSION);
                        GameObject explosionParticle = Instantiate(Resources.Load("Particles/Explosion") as GameObject);
                        explosionParticle.transform.position = UnitsToManage[i, j].transform.position;
                        explosionParticle.transform.localScale = Vector3.one;
                        if (UnitsToManage[i, j].unitData.owner.IsHuman)
                        {
                            BattleSummary.losses++;
                        }
                        else
                        {
                            BattleSummary.kills++;
                        }
                    }

                }
            }
        }
    }

    /// <summary>
    /// Destroys the avatar object of every slot that has one; UnitsToManage itself is not cleared.
    /// </summary>
    public void RemoveAll()
    {
        for (int i = 0; i < MechanicsScript.Inst.Participants0.Players.Count; i++)
        {
            for (int j = 0; j < MechanicsScript.Inst.Participants0.Players[i].Units.Length; j++)
            {
                if (UnitsToManage[i, j] != null)
                {
                    Destroy(UnitsToManage[i, j].gameObject);
                }
            }
        }
    }

    /// <summary>
    /// Spawns each unit's avatar from Resources at Prefabs/UnitTemplates/ plus its class name,
    /// parents it under mainHolder and links it both ways with the unit. The sprite is found by the
    /// player's color name followed by the class name with no separator; List.Find gives null when
    /// none matches. Afterwards the first unit of player 0 is selected, so at least one player with
    /// one unit is required.
    /// </summary>
    public void PSMInitializeMe()
    {
        string matOfIndex = string.Empty;

        for (int i = 0; i < MechanicsScript.Inst.Participants0.Players.Count; i++)
        {
            matOfIndex = MechanicsScript.Inst.Participants0.Players[i].color.ToString();
            for (int j = 0; j < MechanicsScript.Inst.Participants0.Players[i].Units.Length; j++)
            {
                Unit u = MechanicsScript.Inst.Participants0.Players[i].Units[j];
                GameObject loadedAvatar = (GameObject)Instantiate(Resources.Load("Prefabs/UnitTemplates/" + u.unitClass.ToString()),
                        u.HeadV3, Quaternion.Euler(0f, 90f, 90f));
                loadedAvatar.transform.parent = MechanicsScript.Inst.mainHolder.transform;

                UnitsToManage[i, j] = loadedAvatar.GetComponent<UnitDisplay>();
                UnitsToManage[i, j].unitData = u;
                UnitsToManage[i, j].spriteRenderer.sprite = sprites.Find(a => a.name == MechanicsScript.Inst.Participants0.Players[i].color + u.unitClass.ToString());
                // Faces the avatar toward head plus velocity with world +z as up, e.g. head (2, 3)
                // and velocity (1, -1) make it look at (3, 2, 0).
                UnitsToManage[i, j].transform.LookAt(new Vector3(u.HeadInt().x + u.PosVect.Vx, u.HeadInt().y + u.PosVect.Vy, 0f), new Vector3(0f, 0f, 1f));
                MechanicsScript.Inst.Participants0.Players[i].Units[j].display = UnitsToManage[i, j]; //display assign on the right time
                // Prefixes the name with the player and unit digits, e.g. player 1, unit 2 gives a
                // name starting "12".
                UnitsToManage[i, j].name = i.ToString() + j.ToString() + UnitsToManage[i, j].name;
            }
        }
        // Runs once all avatars exist, so the movement scan can reach every slot.
        SetPositionsAndRotations();
        MechanicsScript.Inst.SelectUnit(MechanicsScript.Inst.Participants0.Players[0].Units[0]);
    }

    /// <summary>
    /// Initialization reads Participants0 on Start, so the players and units must already be filled
    /// by then.
    /// </summary>
    void Start()
    {
        PSMInitializeMe();
    }
}
