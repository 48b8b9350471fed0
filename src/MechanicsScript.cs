/*
 * Runs a turn-based grid battle in Unity between up to four teams of units. Start builds the teams
 * from the current level's spawn points. Update then reads the fight-scene state number from
 * GameState0 each frame and runs a block for that state: re-arming, shooting before and after the
 * move, choosing a tile by human input or TheBrain, applying the move, resolving rams and terrain
 * crashes, or passing the turn to the next living unit. A move adds a unit's velocity to its
 * position and then changes the velocity by one of nine offsets. GetPossibleMoves2 and
 * ShowAvailablePositions turn those offsets into selectable or locked tiles, kept in
 * AvailablePosToShow for the later states to read, and BackupForUndoMove keeps the pre-move state
 * so a human can undo a move that no shot followed.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MechanicsScript : MonoBehaviour {

    #region PUBLIC / UNITY VARIABLES
    /// <summary>
    /// Set in Awake and cleared by Cleanup. The nested undo class reads the active player and
    /// participants through this field, so it must point at the running instance while Update runs.
    /// </summary>
    public static MechanicsScript Inst;

    public GameObject audioManager;

    public GameObject splineHolder;
    public GameObject stuffHolder;
    public GameObject mainHolder;
    public Camera myCamera;

    /// <summary>
    /// SelectUnit attaches cone i to weapon i of the selected unit, so this list needs at least as
    /// many entries as any unit has weapons. States 10 and 11 detach them all.
    /// </summary>
    public List<TargetingConeScript> targetingCones;
    /// <summary>
    /// CreateRandomScenario picks each unit's class from this list with a uniform random index.
    /// </summary>
    public List<UnitClassEnum> possibleUnitClasses = new List<UnitClassEnum>();
    public List<PlayerColorEnum> possiblePlayerColors = new List<PlayerColorEnum>();
    public bool overrideDifficulty = false;
    public DifficultyEnum difficultyOverride = DifficultyEnum.MEDIUM;

    public List<LevelInfo> levelInfos;
    /// <summary>
    /// Shared pointer to the unit most recently passed to SelectUnit. Cleanup clears Inst and
    /// Participants0 but leaves this value in place.
    /// </summary>
    public static Unit currentUnit;
    #endregion

    #region PRIVATE VARIABLES
    public GameObject ScriptHolder;
    public GameObject PosMarker;
    public GameObject LinesInTheSky;
    /// <summary>
    /// The component fields below are fetched from ScriptHolder, PosMarker and LinesInTheSky in
    /// Start, so anything assigned to the public ones in the inspector is replaced there.
    /// </summary>
    private TheBrain _TheBrain;
    public InputManager _InputManager;
    public PositionMarker _PositionMarker;
    public LinesInTheSkyPainter _LinesInTheSkyPainter;
    public PlanesSpriteManager _PlanesSpriteManager;

    #endregion

    #region VARIABLES
    public GameState GameState0;     //The MechanicsScript takes the control of GameState, Participants, ActivePlayerNumber and ActiveUnitNumber
    public Participants Participants0;
    /// <summary>
    /// Indexes into Participants0.Players and that player's Units. JumpToNextUnitOrPlayer moves
    /// them forward, and DoTheMoveUndo sets them back to the backed-up unit.
    /// </summary>
    public int ActivePlayerNumber;
    public int ActiveUnitNumber;
    /// <summary>
    /// One entry per offset index. Entries stay null until UpdateMarkers fills the array from
    /// ShowAvailablePositions. States 2, 3 and 5 then read the chosen entry's b, reason,
    /// CollidedUnitIndexes and CollisionLocation.
    /// </summary>
    public PosBool[] AvailablePosToShow = new PosBool[9];

    public bool PointCollisionWillHappen = false;
    public bool TerrainCollisionWillHappen = false;
    /// <summary>
    /// (-1000, -1000) is the no-crash value. State 3 treats an x of -1000 from
    /// ProbeLines.CheckTerrainCollision as no terrain collision.
    /// </summary>
    public Vector2 TerrainCrashPoint = new Vector2(-1000, -1000);

    /// <summary>
    /// A single undo record for the whole battle. States 3 and 9 write it, and the undo rule reads
    /// it on every frame.
    /// </summary>
    public BackupForUndoMove _BackupFUM = new BackupForUndoMove();

    /// <summary>
    /// Index of the tile picked in state 2 by the player or TheBrain; states 3 and 5 consume it.
    /// </summary>
    int ChosenPosition = 0;
    /// <summary>
    /// State 0 clears all three flags. LineDrawingDone and PSMSetPositionsAndRotationsStarted make
    /// the line redraw in state 3 and the sprite update in state 4 happen once per cycle, even if
    /// state 4 is read on several frames.
    /// </summary>
    bool LineDrawingDone = false;
    bool PSMSetPositionsAndRotationsStarted = false;
    bool MarkersReady = false;

    /// <summary>
    /// Started at the end of Start. State 2 reads it once, guarded by firstInputInfoSent, for the
    /// first-input analytics event.
    /// </summary>
    public System.Diagnostics.Stopwatch stopwatchFromLevelStart;
    bool firstInputInfoSent = false;

    /// <summary>
    /// Stays false until Start has built the scenario, so Update never reads Participants0 or
    /// GameState0 before they exist.
    /// </summary>
    public bool updateEnabled;
    #endregion

    #region METHODS

    // ***************************** GET POSSIBLE MOVES *****************************
    public PosBool[] ShowAvailablePositions(Unit _Unit, Participants _Participants)
    {
        // Builds the nine candidate tiles from HeadInt() and the velocity (Vx, Vy), then turns
        // each tile's lock reason into its selectable flag. Speed, angle, terrain and friendly
        // locks are switched off and free tiles are switched on. Enemy tiles stay on only for a
        // BERSERKER, with the rammed unit and its location recorded. A second pass locks tiles
        // whose path first crosses another unit's predicted point. If nothing is left selectable,
        // the unit-blocked and terrain tiles are reopened as CONDITIONAL.
        PosBool[] PossiBool = GetPossibleMoves2(_Unit, _Unit.HeadInt(), new Int2(_Unit.PosVect.Vx, _Unit.PosVect.Vy), true);

        for (int i = 0; i < PossiBool.Length; i++)
        {
            switch (PossiBool[i].reason)
            {
                case TileLockEnum.SPEED: case TileLockEnum.ANGLE:
                    {
                        PossiBool[i].b = false;
                        break;
                    }
                case TileLockEnum.TERRAIN:
                    {
                        PossiBool[i].b = false;
                        break;
                    }
                case TileLockEnum.ENEMY_UNIT:
                    {
                        // Only a BERSERKER keeps an enemy-blocked tile. The victim indexes and
                        // location written here are what states 3 and 5 use to carry out the ram.
                        PossiBool[i].b = _Unit.unitClass == UnitClassEnum.BERSERKER;
                        // FindUnitOnPosition returns (-1, -1) when no unit's HeadInt() sits on the
                        // tile itself; only in that case does the probe below search along the
                        // path.
                        PossiBool[i].CollidedUnitIndexes = FindUnitOnPosition(PossiBool[i]);
                        PossiBool[i].CollisionLocation = new Int2(PossiBool[i].x, PossiBool[i].y);
                        // The probe may cross an enemy short of the tile: that enemy is the victim.
                        UnitDisplay crossed = PossiBool[i].CollidedUnitIndexes.x != -1 ? null : ProbeLines.ObjectsInRange(_Unit.HeadInt(), PossiBool[i].IntVer, _Unit)
                            .OrderBy(h => h.distance).Select(h => h.collider.GetComponent<UnitDisplay>()).FirstOrDefault(d => d != null);
                        if (crossed != null)
                        {
                            // The location moves to the crossed unit's head, and the indexes are
                            // looked up again from that point, so both refer to the same unit.
                            PossiBool[i].CollisionLocation = crossed.unitData.HeadInt();
                            PossiBool[i].CollidedUnitIndexes = FindUnitOnPosition(new PosBool(PossiBool[i].CollisionLocation.x, PossiBool[i].CollisionLocation.y, false));
                        }
                        break;
                    }
                case TileLockEnum.FRIENDLY_UNIT:
                    {
                        PossiBool[i].b = false;
                        PossiBool[i].CollidedUnitIndexes = FindUnitOnPosition(PossiBool[i]);
                        PossiBool[i].CollisionLocation = new Int2(PossiBool[i].x, PossiBool[i].y);
                        break;
                    }
                case TileLockEnum.NONE:
                    {
                        PossiBool[i].b = true;
                        break;
                    }
            }
        }

        // SHOW POSITIONS LOCKED DUE TO HITBOX COLLISION
        // iterate over enemies
        Int2[] EarliestCollisions0 = new Int2[5];
        // (-1, -1) marks an empty slot, the same value ShowCollisionsInLine leaves in slots
        // without a hit.
        for (int i = 0; i < 5; i++)
        {
            EarliestCollisions0[i] = new Int2(-1, -1);
        }
        PosVect XCorr0 = new PosVect(-1, -1, -1, -1);
        float temp1 = 0; float temp2 = 0;
        for (int RealX1 = 0; RealX1 < 9; RealX1++)
        {
            // Tiles already locked for speed, angle, terrain or a friend stay as they are. Free
            // and enemy-blocked tiles are checked against other units' predicted points.
            if (PossiBool[RealX1].reason == TileLockEnum.ANGLE || PossiBool[RealX1].reason == TileLockEnum.FRIENDLY_UNIT || PossiBool[RealX1].reason == TileLockEnum.SPEED || PossiBool[RealX1].reason == TileLockEnum.TERRAIN)
            {
                continue;
            }
            // XCorr0 is built so that its end point (x + Vx, y + Vy) is the unit's point P =
            // (PosVect.x + Vx, PosVect.y + Vy), and its velocity is the step from P to the tile.
            // ShowCollisionsInLine then scans from P toward the tile. Example: PosVect (0,0,2,0)
            // and tile (5,1) give Vx 3, Vy 1, x -1 and y -1, so the scan starts at (2,0) and
            // reaches (5,1).
            XCorr0.Vx = PossiBool[RealX1].x - (_Unit.PosVect.x + _Unit.PosVect.Vx);
            XCorr0.Vy = PossiBool[RealX1].y - (_Unit.PosVect.y + _Unit.PosVect.Vy);
            XCorr0.x = (_Unit.PosVect.x + _Unit.PosVect.Vx) - XCorr0.Vx;
            XCorr0.y = (_Unit.PosVect.y + _Unit.PosVect.Vy) - XCorr0.Vy;
            for (int RealX2 = 0; RealX2 < 5; RealX2++)
            {
                EarliestCollisions0[RealX2] = ShowCollisionsInLine(XCorr0, new Vector2((float)XCorr0.Vx, (float)XCorr0.Vy).magnitude, Participants0)[RealX2];
            }
            for (int i = 0; i < 5; i++)
            {
                if (EarliestCollisions0[i].x != -1)
                {
                    // temp1 is the length from P to the tile, and temp2 is the distance from P to
                    // the hit unit's predicted point. Only a hit strictly nearer than the tile
                    // locks it, so a unit whose point is the tile itself does not lock it here.
                    // Hits arrive nearest first, so the break keeps the nearest qualifying one.
                    temp1 = new Vector2((float)XCorr0.Vx, (float)XCorr0.Vy).magnitude;
                    temp2 = new Vector2((float)(_Participants.Players[EarliestCollisions0[i].x].Units[EarliestCollisions0[i].y].PosVect.x + _Participants.Players[EarliestCollisions0[i].x].Units[EarliestCollisions0[i].y].PosVect.Vx - (_Unit.PosVect.x + _Unit.PosVect.Vx)), (float)(_Participants.Players[EarliestCollisions0[i].x].Units[EarliestCollisions0[i].y].PosVect.y + _Participants.Players[EarliestCollisions0[i].x].Units[EarliestCollisions0[i].y].PosVect.Vy - (_Unit.PosVect.y + _Unit.PosVect.Vy))).magnitude;
                    if (temp1 > temp2)
                    {
                        // Only a BERSERKER may still pick a tile whose path crosses an enemy's
                        // predicted point; a teammate's locks the tile as a friendly unit. Every
                        // other case has the tile disabled, but the collision data is still recorded.
                        bool friendly = _Participants.Players[EarliestCollisions0[i].x] == _Unit.owner;
                        PossiBool[RealX1].b = !friendly && _Unit.unitClass == UnitClassEnum.BERSERKER;
                        PossiBool[RealX1].reason = friendly ? TileLockEnum.FRIENDLY_UNIT : TileLockEnum.ENEMY_UNIT;
                        PossiBool[RealX1].CollisionLocation = _Participants.Players[EarliestCollisions0[i].x].Units[EarliestCollisions0[i].y].HeadInt();
                        PossiBool[RealX1].CollidedUnitIndexes = EarliestCollisions0[i];
                        break;
                    }
                }
            }
        }

        // count possible spots
        int trueCtr = 0;
        foreach (PosBool p in PossiBool) {
            if(p.b)
                trueCtr++;
        }
        
        // OPTIONALLY show spots under pressure
        if (trueCtr == 0) {
            // With no selectable tile left, tiles blocked by units or terrain are reopened as
            // CONDITIONAL, while speed and angle locks stay closed. State 3 no longer sees a unit
            // lock on such a tile, so it moves onto it with MoveUnit instead of ramming.
            foreach (PosBool p in PossiBool) {
                if(p.reason == TileLockEnum.ENEMY_UNIT || p.reason == TileLockEnum.FRIENDLY_UNIT || p.reason == TileLockEnum.TERRAIN) {
                    // PosBool is a class, so setting reason and b through the loop variable
                    // changes the array entries themselves.
                    p.reason = TileLockEnum.CONDITIONAL;
                    p.b = true;
                    trueCtr++;
                }
            }
        }

        return PossiBool;
    }

    /// <summary>
    /// Walks grid points along the line from Vect's start (x, y) through its end (x + Vx, y + Vy).
    /// It begins one step past the end and takes ceil(Distance) unit steps in x in the direction of
    /// Vx, or in y by the sign of Vy for a vertical line. It records live, existing units whose
    /// point (PosVect.x + Vx, PosVect.y + Vy) equals a visited point within Distance of the end.
    /// Hits fill five (player, unit) slots nearest first, and unused slots stay (-1, -1).
    /// </summary>
    private Int2[] ShowCollisionsInLine(PosVect Vect, float Distance, Participants _Participants)
    {
        Int2[] EarliestCollisions0 = new Int2[5];
        int EarliestCollisionInIndex0 = 0;
        for (int i = 0; i < 5; i++)
        {
            EarliestCollisions0[i] = new Int2(-1, -1);
        }

        float m1 = 0;
        float c1 = 0;
        bool MyLineIsVertical = false;

        float startX = Vect.x; float startY = Vect.y;
        float endX = Vect.x + Vect.Vx; float endY = Vect.y + Vect.Vy;

        float temporaryY = 0;
        float yForTemporaryX = 0;

        // A vertical line has no slope, so y is stepped instead of x. A start equal to the end (Vx
        // and Vy both zero) also counts as vertical and steps toward negative y.
        if (startX == endX)
        {
            MyLineIsVertical = true;
        }
        if (!MyLineIsVertical)
        {
            // Slope and intercept of the line through start and end. For example, start (0,0) and
            // end (2,1) give m 0.5 and c 0.
            m1 = (startY - endY) / (startX - endX);
            c1 = (startY - m1 * startX);
        }

        Vector2 PointsDistance = new Vector2(0, 0);
        // Example with that line and Distance 3: steps x = 3, 4 and 5 give y = 1.5, 2 and 2.5, so
        // only (4, 2) is tested, and it lies 2.24 from the end, within range. On a steep line the
        // x steps run past Distance, and the distance test drops those points.
        for (int i = 1; i <= Mathf.CeilToInt(Distance); i++)
        {
            if (!MyLineIsVertical)
            {
                if (Vect.Vx > 0)
                {
                    PointsDistance.x = 1;
                    PointsDistance.y = 0;
                }
                else
                {
                    PointsDistance.x = -1;
                    PointsDistance.y = 0;
                }
            }
            else
            {
                if (Vect.Vy > 0)
                {
                    PointsDistance.x = 0;
                    PointsDistance.y = 1;
                }
                else
                {
                    PointsDistance.x = 0;
                    PointsDistance.y = -1;
                }
            }
            if (!MyLineIsVertical)
            {
                // temporaryY holds the x coordinate of this step, and yForTemporaryX holds the
                // line's y at that x.
                temporaryY = Vect.x + Vect.Vx;
                temporaryY += PointsDistance.x * i;
                yForTemporaryX = ((m1 * temporaryY) + c1);
                // Only x steps where the line passes within 0.0001 of a whole y are tested,
                // because units sit on integer grid points; y is then taken as that whole value.
                if (Mathf.Abs(Mathf.Round(yForTemporaryX) - yForTemporaryX) < 0.0001f)
                {
                    yForTemporaryX = Mathf.Round(yForTemporaryX);
                    for (int iPlayer = 0; iPlayer < _Participants.Players.Count; iPlayer++)
                    {
                        for (int iUnit = 0; iUnit < _Participants.Players[iPlayer].Units.Length; iUnit++)
                        {
                            if ((_Participants.Players[iPlayer].Units[iUnit].PosVect.x + _Participants.Players[iPlayer].Units[iUnit].PosVect.Vx == temporaryY
                                && (_Participants.Players[iPlayer].Units[iUnit].PosVect.y + _Participants.Players[iPlayer].Units[iUnit].PosVect.Vy == yForTemporaryX)
                                && _Participants.Players[iPlayer].Units[iUnit].IsAlive
                                && _Participants.Players[iPlayer].Units[iUnit].Exists
                                && Vector2.Distance(new Vector2(temporaryY, yForTemporaryX), new Vector2(Vect.x + Vect.Vx, Vect.y + Vect.Vy)) <= Distance))
                            {
                                // The slot index stops at the last slot, so a sixth or later hit
                                // overwrites the fifth instead of running past the array.
                                EarliestCollisions0[EarliestCollisionInIndex0].x = iPlayer;
                                EarliestCollisions0[EarliestCollisionInIndex0].y = iUnit;
                                if (EarliestCollisionInIndex0 < (EarliestCollisions0.Length - 1))
                                {
                                    EarliestCollisionInIndex0++;
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // x stays at the end's x while y moves one unit per step, so every visited point
                // is already a grid point and no rounding test is needed.
                temporaryY = Vect.x + Vect.Vx;
                yForTemporaryX = Vect.y + Vect.Vy;
                yForTemporaryX += PointsDistance.y * i;
                for (int iPlayer = 0; iPlayer < _Participants.Players.Count; iPlayer++)
                {
                    for (int iUnit = 0; iUnit < _Participants.Players[iPlayer].Units.Length; iUnit++)
                    {
                        if ((_Participants.Players[iPlayer].Units[iUnit].PosVect.x + _Participants.Players[iPlayer].Units[iUnit].PosVect.Vx == temporaryY
                            && (_Participants.Players[iPlayer].Units[iUnit].PosVect.y + _Participants.Players[iPlayer].Units[iUnit].PosVect.Vy == yForTemporaryX)
                            && _Participants.Players[iPlayer].Units[iUnit].IsAlive
                            && _Participants.Players[iPlayer].Units[iUnit].Exists
                            && Vector2.Distance(new Vector2(temporaryY, yForTemporaryX), new Vector2(Vect.x + Vect.Vx, Vect.y + Vect.Vy)) <= Distance))
                        {
                            EarliestCollisions0[EarliestCollisionInIndex0].x = iPlayer;
                            EarliestCollisions0[EarliestCollisionInIndex0].y = iUnit;
                            if (EarliestCollisionInIndex0 < (EarliestCollisions0.Length - 1))
                            {
                                EarliestCollisionInIndex0++;
                            }
                        }
                    }
                }
            }
        }
        return EarliestCollisions0;
    }
    /// <summary>
    /// Returns the (player, unit) indexes of the first unit, in player then unit order, whose
    /// HeadInt() equals the tile's x and y, or (-1, -1) when none does. IsAlive and Exists are not
    /// checked.
    /// </summary>
    private Int2 FindUnitOnPosition(PosBool position){
        Int2 indexes = new Int2(-1, -1);
        Unit unit;
        for (int p = 0; p < Participants0.Players.Count; p++)
        {
            for (int u = 0; u < Participants0.Players[p].Units.Length; u++)
            {
                unit = Participants0.Players[p].Units[u];
                if(unit.HeadInt().x == position.x && unit.HeadInt().y == position.y){
                    return new Int2(p, u);
                }
            }
        }
        return indexes;
    }

    // ***************************** SHOOTING *****************************
    private void DoTheShooting(Int2 ShooterIndexes, Int2 TargetIndexes, bool pointless = false)
    {        
        // Fires the weapon at shooter.targetWeaponIndex at the target. Nothing happens, and
        // TargetIndexes is left as it was, when the shooter is a BERSERKER, when
        // ProbeLines.CheckIfLineCollision reports the line between their heads blocked, or when no
        // weapon index is set. With pointless set, the shot is shown but the target survives with
        // a ricochet. Otherwise the target is marked dead, and removing its sprite is left to the
        // caller's RemoveDead calls.
        Unit shooter = Participants0.Players[ShooterIndexes.x].Units[ShooterIndexes.y];
        Unit target = Participants0.Players[TargetIndexes.x].Units[TargetIndexes.y];

        if (shooter.unitClass == UnitClassEnum.BERSERKER)   //berzekr doesnt shoot
        {
            return;
        }
        if (ProbeLines.CheckIfLineCollision(shooter.HeadInt(), target.HeadInt()))
        {
            return;
        }
        if (shooter.targetWeaponIndex < 0)                    //if there is no weapon, return
        {
            return;
        }
        // The camera move and the temporary yellow line between the two heads are coroutines, so
        // they play over later frames while the kill below takes effect at once.
        StartCoroutine(myCamera.GetComponent<CamBehaviour>().AdjustToTarget(target));
        StartCoroutine(_LinesInTheSkyPainter.TempYellowLine(
            Participants0.Players[ShooterIndexes.x].Units[ShooterIndexes.y].HeadInt().x,
            Participants0.Players[ShooterIndexes.x].Units[ShooterIndexes.y].HeadInt().y,
            Participants0.Players[TargetIndexes.x].Units[TargetIndexes.y].HeadInt().x,
            Participants0.Players[TargetIndexes.x].Units[TargetIndexes.y].HeadInt().y));
        shooter.display.weaponObjects[shooter.targetWeaponIndex].Fire(target.Head(), shooter.Weapons[shooter.targetWeaponIndex].DirectionAngle);
        if(!pointless){
            target.IsAlive = false;
            // Analytics errors are swallowed, so a failing event call cannot interrupt the rest of
            // this method.
            try
            {
                var armorDictionary = new Dictionary<string, object>
                {
                    { "levelID", LevelButton.current.levelID },
                    { "killerIsHuman", shooter.owner.IsHuman },
                    { "victimIsHuman", target.owner.IsHuman },
                    { "killerType", shooter.unitClass.ToString() },
                    { "victimType", target.unitClass.ToString() }
                };
                Analytics.CustomEvent("frag", armorDictionary);
            }
            catch (System.Exception) { }
        }else{
            AudioManager.Me.Play(AudioClipEnum.RICOCHET);
            target.display.PlayRicochet();
        }

        // Back to the no-target value once a shot has been fired.
        shooter.TargetIndexes = new Int2(-1, -1);
    }
    /// <summary>
    /// Scans along the shooter's velocity from its PosVect end point, out to the range of its first
    /// weapon. The first hit becomes the target only when it belongs to another player. Since only
    /// slot 0 is read, a teammate as the first hit leaves TargetIndexes unchanged.
    /// </summary>
    private void PrepareShootingIfPossible(int ShooterPlayerIndex, int ShooterUnitIndex)
    {
        Int2[] EarliestTargets0 = new Int2[5];
        EarliestTargets0 = (Int2[])ShowCollisionsInLine(Participants0.Players[ShooterPlayerIndex].Units[ShooterUnitIndex].PosVect, Participants0.Players[ShooterPlayerIndex].Units[ShooterUnitIndex].Weapons[0].Range, Participants0).Clone();
        int TargetPlayerIndex0 = 0;
        int TargetUnitIndex0 = 0;
        TargetPlayerIndex0 = EarliestTargets0[0].x;
        TargetUnitIndex0 = EarliestTargets0[0].y;
        if (TargetPlayerIndex0 != -1 && TargetPlayerIndex0 != ShooterPlayerIndex)
        {
            Participants0.Players[ShooterPlayerIndex].Units[ShooterUnitIndex].TargetIndexes = new Int2(TargetPlayerIndex0, TargetUnitIndex0);
        }
    }
    /// <summary>
    /// Runs the same scan for any position and range, and reports whether the nearest unit on the
    /// line belongs to a player other than _ActivePlayerNumber.
    /// </summary>
    public bool IsItPossibleToShoot(PosVect _ShooterPosVect, float _Range, Participants _Participants, int _ActivePlayerNumber)
    {
        bool PossibleToShoot0 = false;
        Int2[] EarliestTargets0 = new Int2[5];
        EarliestTargets0 = (Int2[])ShowCollisionsInLine(_ShooterPosVect, _Range, _Participants).Clone();
        int TargetPlayerIndex0 = 0;
        TargetPlayerIndex0 = EarliestTargets0[0].x;
        if (TargetPlayerIndex0 != -1 && TargetPlayerIndex0 != _ActivePlayerNumber)
        {
            PossibleToShoot0 = true;
        }
        return PossibleToShoot0;
    }

    // ***************************** JUMP TO NEXT *****************************
    private void JumpToNextUnitOrPlayer(Participants _Participants)
    {
        //naming is awful, should be called PotentialNextUnitNumber or something
        int NextUnitNumber0 = 0;
        // Sets GameOver when at most one player still has living units. Otherwise it steps forward
        // from the active unit, wrapping to the next player's first unit and from the last player
        // back to player 0, until it finds a unit that exists and is alive. If the search comes
        // back round to the active unit, the active indexes stay as they are. Every player has at
        // least one unit, because CreateRandomScenario removes empty teams, so Units.Length - 1 is
        // always a valid index.
        int NextPlayerNumber0 = 0;


        //endgame check
        if (ActivityHelper.CountPlayersWithAliveUnits(_Participants) <= 1)
        {
            GameState0.GameOver = true;
        }
        else
        {
            NextUnitNumber0 = ActiveUnitNumber;
            NextPlayerNumber0 = ActivePlayerNumber;
            // Example with players of 2 and 3 units: active (0,1) steps to (1,0), and active (1,2)
            // steps to (0,0) and adds one to BattleSummary.turns.
            if (NextUnitNumber0 == _Participants.Players[NextPlayerNumber0].Units.Length - 1)
            {
                NextUnitNumber0 = 0;
                if (NextPlayerNumber0 == Participants0.Players.Count - 1)
                {
                    NextPlayerNumber0 = 0;
                    BattleSummary.turns++;
                }
                else
                {
                    NextPlayerNumber0++;
                }
            }
            else
            {
                NextUnitNumber0++;
            }
            while (NextUnitNumber0 != ActiveUnitNumber || NextPlayerNumber0 != ActivePlayerNumber)
            {
                if (_Participants.Players[NextPlayerNumber0].Units[NextUnitNumber0].Exists && _Participants.Players[NextPlayerNumber0].Units[NextUnitNumber0].IsAlive)
                { //found potential next unit
                    ActiveUnitNumber = NextUnitNumber0;
                    ActivePlayerNumber = NextPlayerNumber0;
                    break;
                }
                if (NextUnitNumber0 == _Participants.Players[NextPlayerNumber0].Units.Length - 1)
                {
                    NextUnitNumber0 = 0;
                    if (NextPlayerNumber0 == Participants0.Players.Count - 1)
                    {
                        NextPlayerNumber0 = 0;
                    }
                    else
                    {
                        NextPlayerNumber0++;
                    }
                }
                else
                {
                    NextUnitNumber0++;
                }
            }
        }
        // SelectUnit runs in every case. On game over the candidate indexes are still (0, 0), and
        // after a full loop without a living unit they equal the active ones.
        SelectUnit(_Participants.Players[NextPlayerNumber0].Units[NextUnitNumber0]);
    }
    /// <summary>
    /// Makes u the shared currentUnit, attaches cone i to weapon i, then refreshes the marker
    /// buttons and hides the markers. It does not recompute AvailablePosToShow; UpdateMarkers does
    /// that.
    /// </summary>
    public void SelectUnit(Unit u)
    {
        currentUnit = u;
        for (int i = 0; i < u.Weapons.Length; i++)
        {
            targetingCones[i].AttachToUnit(u, i);
        }
        _PositionMarker.AdjustButtons();
        _PositionMarker.HideMarkers();
    }

    /// <summary>
    /// Steps the active indexes back within the player first. From unit 0 it moves to the previous
    /// player at an index taken from that player's count of living units; from player 0 it moves to
    /// an index taken from the count of players with living units. It checks neither Exists nor
    /// IsAlive and does not call SelectUnit.
    /// </summary>
    public void JumpToLastUnitOrPlayer(){
        if (ActiveUnitNumber > 0) //just pregression back
        {
            ActiveUnitNumber--;
        }
        else if(ActivePlayerNumber > 0){ //just pregression back
            ActivePlayerNumber--;
            ActiveUnitNumber = ActivityHelper.CountAliveUnits(Participants0.Players[ActivePlayerNumber]) - 1;
        }
        else //just pregression back
        {
            ActivePlayerNumber = ActivityHelper.CountPlayersWithAliveUnits(Participants0) - 1;
            ActiveUnitNumber = ActivityHelper.CountAliveUnits(Participants0.Players[ActivePlayerNumber]) - 1;
        }
    }


    // ***************************** UNDO MOVE INPUT *****************************
    public class BackupForUndoMove
    {
        /// <summary>
        /// Saved in state 9 just before the turn passes on, so these are the indexes of the unit
        /// that has just moved. The undo rule and DoTheMoveUndo read them.
        /// </summary>
        public int PreviousActivePlayerNumber;
        public int PreviousActiveUnitNumber;
        /// <summary>
        /// Overwritten at the start of state 3 before each move, so undo can put back the position
        /// and velocity the unit had before moving.
        /// </summary>
        public PosVect PreviousPosVect = new PosVect(-1000, -1000, -100, -100);
        /// <summary>
        /// Set by DoTheMoveUndo; while it is true the undo rule refuses another undo.
        /// </summary>
        public bool UndoInProgress = false;

        /// <summary>
        /// Starts true, so undo stays unavailable until the first move (state 3) clears it.
        /// </summary>
        public bool DidShootAfterMove = true;

        public void DoThePosVectBackup(Participants _Participants, int _ActivePlayerNumber, int _ActiveUnitNumber)
        {
            PreviousPosVect.CopyFrom(_Participants.Players[_ActivePlayerNumber].Units[_ActiveUnitNumber].PosVect);
        }

        public void DoTheActivityBackup(int _ActivePlayerNumber, int _ActiveUnitNumber)
        {
            PreviousActivePlayerNumber = _ActivePlayerNumber;
            PreviousActiveUnitNumber = _ActiveUnitNumber;
        }
        /// <summary>
        /// Offers undo only when all of these hold: the fight scene waits in state 2 for a human
        /// player's choice, the backed-up unit is alive, the backed-up player is active again, no
        /// shot followed the move, no undo has been done, and the unit's Head() differs from the
        /// backup. Several of these values come from MechanicsScript.Inst rather than the
        /// arguments.
        /// </summary>
        public bool IsUndoMovePossible(GameState _GameState, Participants _Participants, int _ActivePlayerNumber)
        {
            bool UndoMovePossible0 = false;

            bool autionIsTheSame = (PreviousActivePlayerNumber == MechanicsScript.Inst.ActivePlayerNumber);
            bool unitIsAlive = MechanicsScript.Inst.Participants0.Players[PreviousActivePlayerNumber].Units[PreviousActiveUnitNumber].IsAlive;
            bool unitDidntShootAfterMove = DidShootAfterMove;
            int gameStateFightSceneState = _GameState.ReadFIGHTSCENESTATE();
            bool unitStayedInPlace = MechanicsScript.Inst.Participants0.Players[PreviousActivePlayerNumber].Units[PreviousActiveUnitNumber].Head() == MechanicsScript.Inst._BackupFUM.PreviousPosVect.Head();
            bool playerIsHuman = _Participants.Players[_ActivePlayerNumber].IsHuman;
            bool condition = (gameStateFightSceneState == 2 && playerIsHuman && unitIsAlive && autionIsTheSame && !unitDidntShootAfterMove && !UndoInProgress && !unitStayedInPlace);
            
            if (condition)
            {
                UndoMovePossible0 = true;
            }
            
            return UndoMovePossible0;
        }
    }

    /// <summary>
    /// Restores the backed-up unit in this order. It calls ShootingBeforeMovementIsDone on the game
    /// state, makes the backed-up indexes active and copies the saved PosVect back. Then it resets
    /// the sprites with SetPositionsAndRotationsUndoMove, reselects the unit and moves the camera
    /// to it. The undo rule already requires the backed-up player to be the active one, so only the
    /// unit index actually changes back.
    /// </summary>
    public void DoTheMoveUndo()
    {
        if (!_BackupFUM.IsUndoMovePossible(GameState0, Participants0, ActivePlayerNumber))
        {
            return;
        }
        _BackupFUM.UndoInProgress = true;
        GameState0.ShootingBeforeMovementIsDone(ActivityHelper.CountPlayersWithAliveUnits(Participants0));
        ActivePlayerNumber = _BackupFUM.PreviousActivePlayerNumber;
        ActiveUnitNumber = _BackupFUM.PreviousActiveUnitNumber;
        Participants0.Players[ActivePlayerNumber].Units[ActiveUnitNumber].PosVect.CopyFrom(_BackupFUM.PreviousPosVect);
        _PlanesSpriteManager.SetPositionsAndRotationsUndoMove();
        //forcing clean re-selection
        Inst.SelectUnit(Participants0.Players[ActivePlayerNumber].Units[ActiveUnitNumber]);
        StartCoroutine(myCamera.GetComponent<CamBehaviour>().AdjustToTarget(Participants0.Players[ActivePlayerNumber].Units[ActiveUnitNumber]));
    }

    /// <summary>
    /// Recomputes AvailablePosToShow for the active unit and starts the marker coroutine. It
    /// returns early without touching the markers when the unit or its display is missing, the same
    /// case in which GetPossibleMoves2 would return nine null entries.
    /// </summary>
    public void UpdateMarkers()
    {
        Unit activeUnit = Participants0.Players[ActivePlayerNumber].Units[ActiveUnitNumber];
        if (activeUnit == null || activeUnit.display == null)
        {
            return;
        }
        _PositionMarker.HideMarkers();
        AvailablePosToShow = ShowAvailablePositions(activeUnit, Participants0);
        StartCoroutine(_PositionMarker.ShowMarkers(AvailablePosToShow, activeUnit, true));
        _PositionMarker.AdjustButtons();
    }

    // ***************************** UNDOMOVE  ***************************** UNDOMOVE
    public Button UndoMoveButton { get{ return BattleSummary.Me.UndoButton; } }

    #endregion
    
    #region UNITY
    
    /// <summary>
    /// Unity runs every Awake in the loaded scene before any Start, so Inst is set before other
    /// scripts' Start methods can reach it. Update stays idle until Start finishes.
    /// </summary>
    private void Awake()
    {
        levelInfos.Clear();
        updateEnabled = false;
        Inst = this;
    }

    /// <summary>
    /// The order matters here. The helper components and markers must exist before
    /// CreateRandomScenario builds Participants0 and GameState0. Those must exist before
    /// UpdateMarkers computes tiles for the first active unit at indexes (0, 0). Only after that is
    /// updateEnabled switched on.
    /// </summary>
    private void Start()
    {
        // A level started without a chosen LevelInfo falls back to the first entry of levelInfos.
        if(LevelInfo.currentLevel == null){
            LevelInfo.currentLevel = levelInfos[0];
        }
        if (AudioManager.Me == null) { //only loads in level editor
            Instantiate(Resources.Load("Prefabs/AudioManager"));
        }
        _TheBrain = ScriptHolder.GetComponent<TheBrain>();
        _InputManager = ScriptHolder.GetComponent<InputManager>();
        _PositionMarker = PosMarker.GetComponent<PositionMarker>();
        _LinesInTheSkyPainter = LinesInTheSky.GetComponent<LinesInTheSkyPainter>();
        _PlanesSpriteManager = ScriptHolder.GetComponent<PlanesSpriteManager>();
        _PositionMarker.CreateMarkers();
        CreateRandomScenario();

        UpdateMarkers();
        myCamera.GetComponent<CamBehaviour>().AutoAdjustCameraToActive1();
        Targeting.SelectWeaponTarget(new Int2(0, 0), 0);


        updateEnabled = true;

        // A failing analytics call only logs its message, so the level still starts.
        try
        {
            var armorDictionary = new Dictionary<string, object>
            {
                { "levelID", LevelButton.current.levelID },
                { "fuel", WorldMap.Me.fuelManager.currentFuel }
            };
            Analytics.CustomEvent("levelStarted", armorDictionary);
        }
        catch (System.Exception e) { Debug.Log(e.Message); }

        firstInputInfoSent = false;
        // Timed from the end of setup up to the player's first tile choice, which state 2 reports
        // once.
        stopwatchFromLevelStart = new System.Diagnostics.Stopwatch();
        stopwatchFromLevelStart.Start();
    }

    /// <summary>
    /// Handles the fight-scene state once per frame through a chain of separate ifs. Each if reads
    /// the state again. When a block's GameState call moves to a state tested further down, that
    /// state is also handled in the same frame; a move to a state tested earlier waits for the next
    /// frame.
    /// </summary>
    private void Update()
    {
        // While TutorialWindow.canContinue is false, the whole state machine pauses, including the
        // undo button refresh.
        if (!updateEnabled || !TutorialWindow.canContinue) return;
        //Update Undo Move availability
        if (_BackupFUM.IsUndoMovePossible(GameState0, Participants0, ActivePlayerNumber))                                 //Unlock undo move possibility-----------------
        {
            UndoMoveButton.interactable = true;
            UndoMoveButton.image.color = Color.white;
        }
        else
        {
            // The button is refreshed on every frame; when the undo rule fails it is disabled and
            // drawn at 0.1 alpha.
            UndoMoveButton.interactable = false;
            UndoMoveButton.image.color = new Color(1, 1, 1, 0.1f);
        }

        // State 0 starts a new cycle. The per-cycle flags are cleared, and every living unit's
        // available weapons have firedThisTurn cleared and ShotsThisTurn set to zero, before
        // InitializationDone moves the state on.
        if (GameState0.ReadFIGHTSCENESTATE() == 0)
        {
            LineDrawingDone = false;
            PSMSetPositionsAndRotationsStarted = false;
            MarkersReady = false;
            for (int iPlayer = 0; iPlayer < Participants0.Players.Count; iPlayer++)
            {
                for (int iUnit = 0; iUnit < Participants0.Players[iPlayer].Units.Length; iUnit++)
                {
                    if (Participants0.Players[iPlayer].Units[iUnit].Exists && Participants0.Players[iPlayer].Units[iUnit].IsAlive)
                    {
                        Unit thisUnit0 = Participants0.Players[iPlayer].Units[iUnit];
                        for (int iWeapon = 0; iWeapon < thisUnit0.Weapons.Length; iWeapon++)
                        {
                            if (!thisUnit0.Weapons[iWeapon].Available) continue;
                            thisUnit0.Weapons[iWeapon].firedThisTurn = false;
                        }
                        Participants0.Players[iPlayer].Units[iUnit].ShotsThisTurn = 0;
                    }
                }
            }
            GameState0.InitializationDone();
        }
        // Starts AutoAdjustCameraToActive3 on every frame in state 12 while
        // GameLockedDueToCameraMovement is false.
        if (GameState0.ReadFIGHTSCENESTATE() == 12 && !GameState0.GameLockedDueToCameraMovement)
        {
            StartCoroutine(myCamera.GetComponent<CamBehaviour>().AutoAdjustCameraToActive3());
        }
        if (GameState0.ReadFIGHTSCENESTATE() == 1)
        {
            // Shooting before the move. Available weapons are tried in order, and the first one
            // that has a target and has not fired this turn shoots. The method then returns, so at
            // most one weapon fires per frame and later frames in state 1 try the rest. Only a
            // frame in which no weapon fires reaches RemoveDead and ShootingBeforeMovementIsDone.
            Unit shooter0 = Participants0.Players[ActivePlayerNumber].Units[ActiveUnitNumber];
            for(var weaponIndex = 0; weaponIndex < shooter0.Weapons.Length; weaponIndex++){
                if (!shooter0.Weapons[weaponIndex].Available) continue;
                bool outOfAmmo = true;
                // outOfAmmo is passed on as DoTheShooting's pointless flag, where true means a
                // ricochet instead of a kill.
                shooter0.TargetIndexes = Targeting.SelectWeaponTarget1(shooter0.Weapons[weaponIndex], shooter0.PosVect, ActivePlayerNumber, shooter0, out outOfAmmo);
                if (shooter0.TargetIndexes.x != -1 && !shooter0.Weapons[weaponIndex].firedThisTurn)
                {
                    shooter0.Weapons[weaponIndex].firedThisTurn = true;
                    shooter0.targetWeaponIndex = weaponIndex;
                    DoTheShooting(new Int2(ActivePlayerNumber, ActiveUnitNumber), new Int2(shooter0.TargetIndexes.x, shooter0.TargetIndexes.y), outOfAmmo);
                    // DelayedRemoveDead is a coroutine, so the dead target is removed after a
                    // delay while this frame returns.
                    StartCoroutine(_PlanesSpriteManager.DelayedRemoveDead());
                    return;
                }
            }            
            if (GameState0.ReadFIGHTSCENESTATE() == 1) //in case it didnt shoot yet after delay
            {
                _PlanesSpriteManager.RemoveDead();
            }
            GameState0.ShootingBeforeMovementIsDone(ActivityHelper.CountPlayersWithAliveUnits(Participants0));                               //AUTOMATIC STEP -----------------------------
        }

        if (GameState0.ReadFIGHTSCENESTATE() == 2)
        {
            // State 2 waits for a tile choice. A human's index from InputManager is accepted only
            // when that tile is selectable; it is then reset so it is not reused. An index for a
            // locked tile stays set, and the state does not move. An AI player chooses through
            // TheBrain in the same frame.
            if(!MarkersReady)
            {
                MarkersReady = true;
            }
            if (Participants0.Players[ActivePlayerNumber].IsHuman)
            {
                if (_InputManager.PlayerInputIndex != -1)
                {
                    // Sent only once per level start; the flag is cleared again in Start.
                    if(!firstInputInfoSent){
                        firstInputInfoSent = true;
                        try
                        {
                            var armorDictionary = new Dictionary<string, object>
                            {
                                { "levelID", LevelButton.current.levelID },
                                { "timeInMs", stopwatchFromLevelStart.ElapsedMilliseconds }
                            };
                            Analytics.CustomEvent("firstInputOnLevel", armorDictionary);
                        }
                        catch (System.Exception) { }
                    }
                    // PlayerInputIndex is used directly as an index into the nine tiles.
                    if (AvailablePosToShow[_InputManager.PlayerInputIndex].b)
                    {
                        ChosenPosition = _InputManager.PlayerInputIndex;
                        _InputManager.ResetPlayerInputIndex();
                        GameState0.InputOrAIDecisionIsReady();                                                                          //MANUAL STEP ------------------
                    }
                }
                else if(Input.touchCount > 0)
                {
                    // When CONDITIONAL tiles exist, any touch that has not produced a tile index
                    // chooses index 7 and moves the state on.
                    if (AvailablePosToShow.Any(a => a.reason == TileLockEnum.CONDITIONAL)){
                        ChosenPosition = 7;
                        _InputManager.ResetPlayerInputIndex();
                        GameState0.InputOrAIDecisionIsReady();
                    }
                }
            }
            else
            {
                // TheBrain's index is not checked against AvailablePosToShow here.
                ChosenPosition = _TheBrain.BrainSelectsPosition();                                                                      //AUTOMATIC STEP ------------------
                GameState0.InputOrAIDecisionIsReady();
            }
        }

        // State 3 applies the chosen move. The position is backed up first so undo can restore the
        // pre-move state; no shot has followed this move yet.
        if (GameState0.ReadFIGHTSCENESTATE() == 3)
        {
            _BackupFUM.DoThePosVectBackup(Participants0, ActivePlayerNumber, ActiveUnitNumber);
            _BackupFUM.DidShootAfterMove = false;

            // Terrain is probed from HeadInt() to HeadInt() plus the velocity plus the chosen
            // offset, the same tile GetPossibleMoves2 produced for this index.
            TerrainCrashPoint = ProbeLines.CheckTerrainCollision(
                Participants0.Players[ActivePlayerNumber].Units[ActiveUnitNumber].HeadInt(),
                new Int2(Participants0.Players[ActivePlayerNumber].Units[ActiveUnitNumber].HeadInt().x + Participants0.Players[ActivePlayerNumber].Units[ActiveUnitNumber].PosVect.Vx + Halp.PositionIndexToDXDY(ChosenPosition).x, Participants0.Players[ActivePlayerNumber].Units[ActiveUnitNumber].HeadInt().y + Participants0.Players[ActivePlayerNumber].Units[ActiveUnitNumber].PosVect.Vy + Halp.PositionIndexToDXDY(ChosenPosition).y));

            // Any x other than -1000 sets TerrainCollisionWillHappen.
            TerrainCollisionWillHappen = ((TerrainCrashPoint.x == -1000) ? false : true);

            //this should NOT repeat caculations of Possible Moves, but take the pre-existing values of BTs;
            //repeating it caused a strange little bug
            if (ChosenPosition > -1)
            {
                PointCollisionWillHappen = (AvailablePosToShow[ChosenPosition].reason == TileLockEnum.FRIENDLY_UNIT || AvailablePosToShow[ChosenPosition].reason == TileLockEnum.ENEMY_UNIT) ? true : false;
            }

            if (!PointCollisionWillHappen)
            {
                MoveUnit(Halp.PositionIndexToDXDY(ChosenPosition).x, Halp.PositionIndexToDXDY(ChosenPosition).y);
            }
            else
            {
                Int2 IndexesOfTheUnitAtCollisionPosition0;
                Unit UnitAtCollisionPosition0;
                // Ram move. The rammed unit's body is made non-kinematic and its walker switched
                // off. The active unit's position advances by its old velocity, and its new
                // velocity runs from its pre-move HeadInt() to the recorded CollisionLocation
                // instead of to the chosen tile. Errors from bad indexes, such as (-1, -1), are
                // only logged.
                try
                {
                    IndexesOfTheUnitAtCollisionPosition0 = AvailablePosToShow[ChosenPosition].CollidedUnitIndexes;
                    UnitAtCollisionPosition0 = Participants0.Players[IndexesOfTheUnitAtCollisionPosition0.x].Units[IndexesOfTheUnitAtCollisionPosition0.y];

                    UnitAtCollisionPosition0.display.myRigidbody.isKinematic = false;
                    UnitAtCollisionPosition0.display.walker.enabled = false;
                    Int2 CurrentPosition0 = Participants0.Players[ActivePlayerNumber].Units[ActiveUnitNumber].HeadInt();
                    Participants0.Players[ActivePlayerNumber].Units[ActiveUnitNumber].PosVect.x += Participants0.Players[ActivePlayerNumber].Units[ActiveUnitNumber].PosVect.Vx;
                    Participants0.Players[ActivePlayerNumber].Units[ActiveUnitNumber].PosVect.y += Participants0.Players[ActivePlayerNumber].Units[ActiveUnitNumber].PosVect.Vy;
                    Participants0.Players[ActivePlayerNumber].Units[ActiveUnitNumber].PosVect.Vx = AvailablePosToShow[ChosenPosition].CollisionLocation.x - CurrentPosition0.x;
                    Participants0.Players[ActivePlayerNumber].Units[ActiveUnitNumber].PosVect.Vy = AvailablePosToShow[ChosenPosition].CollisionLocation.y - CurrentPosition0.y;

                }
                catch (System.Exception e)
                {
                    Debug.Log(e.Message);
                }
            }

            // The old line is saved before all movement lines are destroyed and drawn again with
            // the new velocity.
            if (!LineDrawingDone)
            {
                _LinesInTheSkyPainter.SaveOldMovementLine(ActivePlayerNumber, ActiveUnitNumber);
                _LinesInTheSkyPainter.DestroyAllMovementLines();
                _LinesInTheSkyPainter.DrawAllMovementLines();
                LineDrawingDone = true;
            }
            
            GameState0.InputIsApplied();                                                                                            //AUTOMATIC STEP ------------------
        }
        if (GameState0.ReadFIGHTSCENESTATE() == 4 && !PSMSetPositionsAndRotationsStarted)
        {
            _PlanesSpriteManager.SetPositionsAndRotations();
            PSMSetPositionsAndRotationsStarted = true;
        }
        if (GameState0.ReadFIGHTSCENESTATE() == 5)
        {
            // Ram resolution. The victim comes from the chosen tile's CollidedUnitIndexes, so
            // AvailablePosToShow must still hold the tiles from state 2. Without any BERSERKER, or
            // with two, only the rammed unit dies.
            AudioManager.Me.Play(AudioClipEnum.RAM);
            Int2 IndexesOfTheUnitAtCollisionPosition0 = AvailablePosToShow[ChosenPosition].CollidedUnitIndexes;
            Unit UnitAtCollisionPosition0 = Participants0.Players[IndexesOfTheUnitAtCollisionPosition0.x].Units[IndexesOfTheUnitAtCollisionPosition0.y];
            Unit NonKinematicUnit0 = Participants0.Players[ActivePlayerNumber].Units[ActiveUnitNumber];
            try
            {
                var armorDictionary = new Dictionary<string, object>
                {
                    { "levelID", LevelButton.current.levelID },
                    { "killerIsHuman", NonKinematicUnit0.owner.IsHuman },
                    { "victimIsHuman", UnitAtCollisionPosition0.owner.IsHuman },
                    { "killerType", NonKinematicUnit0.unitClass.ToString() },
                    { "victimType", UnitAtCollisionPosition0.unitClass.ToString() }
                };
                Analytics.CustomEvent("fragRam", armorDictionary);
            }
            catch (System.Exception e) { Debug.LogWarning(e.Message); }

            if (NonKinematicUnit0.unitClass != UnitClassEnum.BERSERKER && UnitAtCollisionPosition0.unitClass != UnitClassEnum.BERSERKER)
            {
                UnitAtCollisionPosition0.display.myRigidbody.isKinematic = false;
                UnitAtCollisionPosition0.display.walker.enabled = false;
                UnitAtCollisionPosition0.IsAlive = false;
            }
            else if (NonKinematicUnit0.unitClass == UnitClassEnum.BERSERKER && UnitAtCollisionPosition0.unitClass == UnitClassEnum.BERSERKER)
            {
                UnitAtCollisionPosition0.display.myRigidbody.isKinematic = false;
                UnitAtCollisionPosition0.display.walker.enabled = false;
                UnitAtCollisionPosition0.IsAlive = false;
            }
            else
            {
                // With exactly one BERSERKER, the angle is taken between the reversed velocity of
                // the mover and the victim's velocity, where 0 means a head-on meeting. A rammed
                // BERSERKER kills only the mover at 45 degrees or less, and both die above that. A
                // ramming BERSERKER always kills its victim. Example: mover velocity (2, 0)
                // reverses to (-2, 0); a victim moving (-1, 0) gives 0 degrees and only the mover
                // dies, while one moving (0, 1) gives 90 degrees and both die.
                Vector3 NonKinematicUnitMoveVector = new Vector3(-NonKinematicUnit0.PosVect.Vx, -NonKinematicUnit0.PosVect.Vy, 0);
                Vector3 UnitAtCollisionPositionMoveVector = new Vector3(UnitAtCollisionPosition0.PosVect.Vx, UnitAtCollisionPosition0.PosVect.Vy, 0);
                float AngleBetweenMoveVectors = Vector3.Angle(NonKinematicUnitMoveVector, UnitAtCollisionPositionMoveVector);
                if (UnitAtCollisionPosition0.unitClass == UnitClassEnum.BERSERKER)
                {
                    if (AngleBetweenMoveVectors > 45)
                    {
                        UnitAtCollisionPosition0.IsAlive = false;
                        NonKinematicUnit0.IsAlive = false;
                    }
                    else
                    {
                        NonKinematicUnit0.IsAlive = false;
                    }
                }
                else
                {
                    UnitAtCollisionPosition0.IsAlive = false;
                }
            }
            _PlanesSpriteManager.RemoveDead();
            
            GameState0.WorkWithCollisionDone();                                                                                     //AUTOMATIC STEP ------------------
        }
        if (GameState0.ReadFIGHTSCENESTATE() == 7)
        {
            GameState0.WorkWithLineCollisionDone();
        }
        if (GameState0.ReadFIGHTSCENESTATE() == 8)
        {
            // State 8 kills the active unit itself: its movement line is saved first, then it is
            // marked dead and removed.
            _LinesInTheSkyPainter.SaveOldMovementLine(ActivePlayerNumber, ActiveUnitNumber);
            Participants0.Players[ActivePlayerNumber].Units[ActiveUnitNumber].IsAlive = false;
            _PlanesSpriteManager.RemoveDead();

            GameState0.WorkWithTerrainLineCollisionDone();                                                                          //AUTOMATIC STEP ------------------
        }

        //move shooting!
        if (GameState0.ReadFIGHTSCENESTATE() == 6)
        {
            // Set when a shot is fired (cleared in state 3, not here: state 6 runs again after the
            // shot's lock). The undo rule reads it to allow undo only after a move with no shot.
            Unit shooter0 = Participants0.Players[ActivePlayerNumber].Units[ActiveUnitNumber];
            // As in state 1, at most one weapon fires per frame. A frame that fires returns before
            // ShootingAfterMovementDone, which runs only once no weapon has a fresh target.
            for (var weaponIndex = 0; weaponIndex < shooter0.Weapons.Length; weaponIndex++)
            {            
                if (!shooter0.Weapons[weaponIndex].Available) continue;
                bool outOfAmmo = false;
                shooter0.TargetIndexes = Targeting.SelectWeaponTarget1(shooter0.Weapons[weaponIndex], shooter0.PosVect, ActivePlayerNumber, shooter0, out outOfAmmo);
                if (shooter0.TargetIndexes.x != -1 && !shooter0.Weapons[weaponIndex].firedThisTurn)
                {
                    shooter0.Weapons[weaponIndex].firedThisTurn = true;
                    shooter0.targetWeaponIndex = weaponIndex;
                    DoTheShooting(new Int2(ActivePlayerNumber, ActiveUnitNumber), new Int2(shooter0.TargetIndexes.x, shooter0.TargetIndexes.y), outOfAmmo);

                    _BackupFUM.DidShootAfterMove = true;
                        StartCoroutine(_PlanesSpriteManager.DelayedRemoveDead());
                    return;
                }
            }
            if (GameState0.ReadFIGHTSCENESTATE() == 6) //in case it didnt shoot yet after delay
            {
                _PlanesSpriteManager.RemoveDead();
            }
            GameState0.ShootingAfterMovementDone();                                                      //AUTOMATIC STEP -----------------------------
        }

        if (GameState0.ReadFIGHTSCENESTATE() == 9)
        {
            // The just-moved unit's indexes are saved for undo before JumpToNextUnitOrPlayer
            // changes them. LastStepFinished then gets the count of players with living units.
            _BackupFUM.DoTheActivityBackup(ActivePlayerNumber, ActiveUnitNumber);
            JumpToNextUnitOrPlayer(Participants0);

            GameState0.LastStepFinished(ActivityHelper.CountPlayersWithAliveUnits(Participants0));                                  //AUTOMATIC STEP -----------------------------
        }

        if (GameState0.ReadFIGHTSCENESTATE() == 10)
        {
            targetingCones.ForEach(a => a.Deattach());
            // Each player that still has a living unit decides a result: WIN if it is human, LOSE
            // if not. FinishCombat is called for each such player, and this block runs again on
            // every frame the state stays 10.
            foreach(Player player in Participants0.Players){
                if(player.Units.Count(a => a.IsAlive) > 0){
                    if(player.IsHuman){
                        FinishCombat(CombatResultsEnum.WIN);
                    }else{
                        FinishCombat(CombatResultsEnum.LOSE);
                    }
                }
            }
        }
        if (GameState0.ReadFIGHTSCENESTATE() == 11)
        {
            targetingCones.ForEach(a => a.Deattach());
            // State 11 ends the battle as a draw.
            FinishCombat(CombatResultsEnum.DRAW);
        }
        // Draws a one-unit white cross at the world origin. It shows in the Scene view, and in the
        // Game view only with gizmos enabled.
        Debug.DrawLine(new Vector3(-0.5f, 0, 0), new Vector3(0.5f, 0, 0), Color.white);
        Debug.DrawLine(new Vector3(0, 0.5f, 0), new Vector3(0, -0.5f, 0), Color.white);
    }
    #endregion

    #region HELP METHODS
    // ***************************** TOOLS *****************************
    public PosBool[] GetPossibleMoves(Unit unit, Int2 previousPos, Int2 movementVector, bool ignoreUnits = false)
    {
        // Variant of the move check whose nine tiles are centred on previousPos + 2 *
        // movementVector. Speed is measured from previousPos + movementVector, and the turn angle
        // is taken against the unit's own PosVect velocity rather than movementVector. Tiles that
        // fail speed or angle are locked with that reason. The others are probed with
        // ProbeLines.CheckTerrainCollisions and locked as FRIENDLY_UNIT or TERRAIN on a hit;
        // otherwise they stay selectable with their default reason.
        PosBool[] WhatsPossible0 = new PosBool[9];
        for (int i = 0; i < WhatsPossible0.Length; i++)
        {
            WhatsPossible0[i] = new PosBool(-1, -1, false);
        }
        PosBool CurrentPos0 = new PosBool(previousPos.x + 2 * movementVector.x, previousPos.y + 2 * movementVector.y, false);
        for (int i = 0; i < 9; i++)
        {
            WhatsPossible0[i].x = CurrentPos0.x + Halp.PositionIndexToDXDY(i).x;
            WhatsPossible0[i].y = CurrentPos0.y + Halp.PositionIndexToDXDY(i).y;
        }

        for (int i = 0; i < 9; i++)
        {
            WhatsPossible0[i].b = true;
            float distance0 = 0;
            distance0 = Mathf.Pow((
                Mathf.Pow(previousPos.x + movementVector.x - WhatsPossible0[i].x, 2)
                + Mathf.Pow(previousPos.y + movementVector.y - WhatsPossible0[i].y, 2)
                ), 0.5f);
            if (distance0 > unit.MaxSpeed || distance0 < unit.MinSpeed)
            {
                WhatsPossible0[i].b = false;
                WhatsPossible0[i].reason = TileLockEnum.SPEED;
            }
            else
            {
                float alfa0 = 0;
                float AngleRad0 = 0;
                Vector2 AngleVect0 = new Vector2(-1, -1);
                Vector2 CurrentVect0 = new Vector2(-1, -1);
                float dotMultiply = 0;
                AngleVect0.x = unit.PosVect.Vx;
                AngleVect0.y = unit.PosVect.Vy;
                CurrentVect0.x = WhatsPossible0[i].x - (previousPos.x + movementVector.x);
                CurrentVect0.y = WhatsPossible0[i].y - (previousPos.y + movementVector.y);
                dotMultiply = Vector2.Dot(AngleVect0, CurrentVect0);
                // Acos of the normalised dot product gives the unsigned angle in radians,
                // converted to degrees below. For example, velocity (1,0) and step (1,1) give 45
                // degrees.
                AngleRad0 = Mathf.Acos(
                    dotMultiply
                        / (AngleVect0.magnitude * CurrentVect0.magnitude)
                    );
                alfa0 = AngleRad0 * 180 / Mathf.PI;
                if (Mathf.Abs(alfa0) > unit.MaxTurnAngle)
                {
                    WhatsPossible0[i].b = false;
                    WhatsPossible0[i].reason = TileLockEnum.ANGLE;
                }
                else
                {
                    // The unit's own collider is off only while the probe runs and is switched
                    // back on in both outcomes, so the probe cannot report the unit itself.
                    unit.display.myCollider.enabled = false;
                    //Old ProbeLines
                    bool FriendlyCollision0;
                    if (ProbeLines.CheckTerrainCollisions(
                        new Int2(previousPos.x + movementVector.x, previousPos.y + movementVector.y),
                        new Int2(WhatsPossible0[i].x, WhatsPossible0[i].y),
                        unit,
                        ignoreUnits,
                        out FriendlyCollision0)
                        )
                    {
                        WhatsPossible0[i].b = false;
                        WhatsPossible0[i].reason = (FriendlyCollision0) ? TileLockEnum.FRIENDLY_UNIT : TileLockEnum.TERRAIN;
                        unit.display.myCollider.enabled = true;
                    }
                    else
                    {
                        unit.display.myCollider.enabled = true;
                        continue;
                    }
                }
            }
        }
        return WhatsPossible0;
    }
    /// <summary>
    /// Computes the nine tiles previousPos + movementVector + offset, with the offsets from
    /// Halp.PositionIndexToDXDY. A tile's new velocity is tile minus previousPos. Its length must
    /// lie within MinSpeed and MaxSpeed and its angle to movementVector within MaxTurnAngle, or the
    /// tile gets reason SPEED or ANGLE. The remaining tiles get the reason returned by
    /// ProbeLines.CheckTerrainCollision. b turns false only for speed and angle locks, so callers
    /// judge tiles by reason, as ShowAvailablePositions does.
    /// </summary>
    public PosBool[] GetPossibleMoves2(Unit unit, Int2 previousPos, Int2 movementVector, bool first = false)
    {
        // A missing unit or display gives an array of nine null entries, not nine locked tiles.
        if(unit == null || unit.display == null)
            return new PosBool[9];
        PosBool[] WhatsPossible0 = new PosBool[9];
        for (int i = 0; i < WhatsPossible0.Length; i++)
        {
            WhatsPossible0[i] = new PosBool(-1, -1, false);
        }

        PosBool CurrentPos0 = null;
        CurrentPos0 = new PosBool(previousPos.x + movementVector.x, previousPos.y + movementVector.y, false);
        for (int RealX = 0; RealX < 9; RealX++)
        {
            WhatsPossible0[RealX].x = CurrentPos0.x + Halp.PositionIndexToDXDY(RealX).x;
            WhatsPossible0[RealX].y = CurrentPos0.y + Halp.PositionIndexToDXDY(RealX).y;
        }

        for (int RealX = 0; RealX < 9; RealX++)
        {
            WhatsPossible0[RealX].b = true;
            float DistVectBuffor1 = 0;
            // Example: head (5,5), movementVector (2,0), MaxSpeed 3, MinSpeed 1, MaxTurnAngle 90.
            // Offset (1,0) gives tile (8,5) and new velocity (3,0), length 3 and angle 0, so it
            // passes. Offset (1,1) gives (3,1), length 3.16, a SPEED lock. Offset (-1,1) gives
            // (1,1), length 1.41 and angle 45, which passes.
            Vector2 PreviousVectorV2 = new Vector2(WhatsPossible0[RealX].x - previousPos.x, WhatsPossible0[RealX].y - previousPos.y);  
            Vector2 PotentialVectorV2 = new Vector2(movementVector.x, movementVector.y);
            DistVectBuffor1 = PreviousVectorV2.magnitude;
            if (DistVectBuffor1 > unit.MaxSpeed || DistVectBuffor1 < unit.MinSpeed)
            {
                WhatsPossible0[RealX].b = false;
                WhatsPossible0[RealX].reason = TileLockEnum.SPEED;
            }
            else
            {
                float alfaDegBuffor1 = 0;
                // Vector2.Angle is unsigned, from 0 to 180 degrees, so a turn to either side is
                // limited by the same MaxTurnAngle.
                alfaDegBuffor1 = Vector2.Angle(PreviousVectorV2, PotentialVectorV2);


                if (Mathf.Abs(alfaDegBuffor1) > unit.MaxTurnAngle)
                {
                    WhatsPossible0[RealX].b = false;
                    WhatsPossible0[RealX].reason = TileLockEnum.ANGLE;
                }
                else
                {
                    
                    // The collider is off only for the probe call, and first is passed straight
                    // through to it.
                    unit.display.myCollider.enabled = false;
                    WhatsPossible0[RealX].reason = ProbeLines.CheckTerrainCollision(
                        new Int2(previousPos.x, previousPos.y),
                        new Int2(WhatsPossible0[RealX].x, WhatsPossible0[RealX].y),
                        unit,
                        first);

                    unit.display.myCollider.enabled = true;
                }
            }
        }
        return WhatsPossible0;
    }

    /// <summary>
    /// Ending without an explicit result counts as RETREAT.
    /// </summary>
    public void FinishCombat(){
        FinishCombat(CombatResultsEnum.RETREAT);
    }
    public void FinishCombat(CombatResultsEnum results)
    {
        BattleSummary.Me.Show(results);
    }

    /// <summary>
    /// Clears the shared Inst and the battle data, then destroys this object. Unity performs the
    /// destruction after the current update, so the caller keeps running to the end of its method.
    /// </summary>
    public void Cleanup()
    {
        Inst = null;
        Participants0 = null;
        Destroy(gameObject);
    }

    /// <summary>
    /// Restarts the level. It pays the level's fuel cost, tears down this instance and unloads the
    /// scene named by LevelInfo.currentLevel. It then destroys every found GameObject except the
    /// world map's listed objects, its event system, the WorldMap, its dotween object, the
    /// AudioManager and the AudioManager's direct children. Finally it loads
    /// LevelButton.current.levelName again additively.
    /// </summary>
    public void Reset()
    {
        WorldMap.Me.fuelManager.PayFuel(LevelButton.current.cost);
        // Cleanup sets Inst to null; the rest of this method reaches only the shared managers and
        // static scene calls.
        Inst.Cleanup();
        SceneManager.UnloadScene(LevelInfo.currentLevel.levelName);

        var ObjectsInScene1 = new System.Collections.Generic.List<GameObject>();
        ObjectsInScene1 = FindObjectsOfType<GameObject>().ToList();

        for (int WorldMapIndex = 0; WorldMapIndex < WorldMap.Me.worldMapObjects.Count; WorldMapIndex++)
        {
            ObjectsInScene1.Remove(WorldMap.Me.worldMapObjects[WorldMapIndex]);
        }

        ObjectsInScene1.Remove(WorldMap.Me.guiEventSystem);
        ObjectsInScene1.Remove(WorldMap.Me.gameObject);
        ObjectsInScene1.Remove(WorldMap.Me.dotween);
        ObjectsInScene1.Remove(AudioManager.Me.gameObject);

        for (int i = 0; i < ObjectsInScene1.Count; i++)
        {
            // Only objects whose parent is the AudioManager itself are spared in this loop.
            if (ObjectsInScene1[i].transform.parent != AudioManager.Me.transform)
            {
                Destroy(ObjectsInScene1[i]);
            }
        }
        // The load runs over the following frames; the returned operation is not waited on here.
        AsyncOperation async = SceneManager.LoadSceneAsync(LevelButton.current.levelName, LoadSceneMode.Additive);
    }

    #endregion

    #region SCENARIO AND MOVEMENT
    /// <summary>
    /// Advances the active unit one step: the position moves by the current velocity, then the
    /// velocity changes by the chosen offset. Example: position (2,3), velocity (1,0) and offset
    /// (0,1) give position (3,3) and velocity (1,1).
    /// </summary>
    private void MoveUnit(int dx, int dy)
    {
        Participants0.Players[ActivePlayerNumber].Units[ActiveUnitNumber].PosVect.x += Participants0.Players[ActivePlayerNumber].Units[ActiveUnitNumber].PosVect.Vx;
        Participants0.Players[ActivePlayerNumber].Units[ActiveUnitNumber].PosVect.y += Participants0.Players[ActivePlayerNumber].Units[ActiveUnitNumber].PosVect.Vy;
        Participants0.Players[ActivePlayerNumber].Units[ActiveUnitNumber].PosVect.Vx += dx;
        Participants0.Players[ActivePlayerNumber].Units[ActiveUnitNumber].PosVect.Vy += dy;
    }
    /// <summary>
    /// Builds Participants0 and a fresh GameState0 for four teams, each with as many units as its
    /// spawn list in the current level has points. Each unit gets a random class, and each team
    /// gets the level's colour for it, or BLUE when reading that colour fails. The level's
    /// playerIndex marks the human team before empty teams are removed, so it counts over the
    /// original four teams. Units are then placed on their team's spawn points.
    /// </summary>
    private void CreateRandomScenario()
    {
        int numberOfTeams = 0;
        float rand123213 = 0;
        rand123213 = Random.Range(-1.5f, 3.9f);
        numberOfTeams = 4;

        int[] numberOfUnitsInTeams = new int[4];
        float rand234234 = 0;
        int MaxUnitsNumber = 0;
        MaxUnitsNumber = Random.Range(1, 10);
        for (int team = 0; team < numberOfUnitsInTeams.Length; team++)
        {
            rand234234 = Random.Range(-5.0f, 9.9f);
            numberOfUnitsInTeams[team] = Mathf.Clamp(Mathf.CeilToInt(rand234234), 1, MaxUnitsNumber);
        }
        //nr of units  - hardcoded
        numberOfUnitsInTeams[0] = LevelInfo.currentLevel.player1SpawnPoints.Count;
        numberOfUnitsInTeams[1] = LevelInfo.currentLevel.player2SpawnPoints.Count;
        numberOfUnitsInTeams[2] = LevelInfo.currentLevel.player3SpawnPoints.Count;
        numberOfUnitsInTeams[3] = LevelInfo.currentLevel.player4SpawnPoints.Count;

        // Every LIGHT unit receives NewWeaponsPlayer1 and every HEAVY unit NewWeaponsPlayer2; the
        // same array object is passed to each unit of that class.
        Weapon[] NewWeaponsPlayer1 = new Weapon[] { new Weapon(true, 4.288f, 1, 18.5f, 3, 0.0f) };
        Weapon[] NewWeaponsPlayer2 = new Weapon[] { new Weapon(true, 3.243f, 2, 26.6f, 3, 90.0f), new Weapon(true, 3.243f, 2, 26.6f, 3, -90.0f) };

        Participants0 = new Participants(numberOfTeams);
        GameState0 = new GameState();
        for (int p = 0; p < numberOfTeams; p++)
        {
            PlayerColorEnum playerColor = PlayerColorEnum.BLUE;
            try {
                playerColor = LevelInfo.currentLevel.playerColors[p];
            } catch {}
            Player NewPlayer0 = new Player(true, "P1", false, numberOfUnitsInTeams[p], playerColor);
            Participants0.Players.Add(NewPlayer0);

            for (int u = 0; u < numberOfUnitsInTeams[p]; u++)
            {
                // Each unit's class is drawn at random from possibleUnitClasses, which must not be
                // empty. Classes other than LIGHT and HEAVY get no weapons.
                UnitClassEnum randomUnitClass = possibleUnitClasses[Random.Range(0, possibleUnitClasses.Count)];
                if (randomUnitClass == UnitClassEnum.LIGHT)
                {
                    Participants0.Players[p].Units[u] = new Unit(true, "Type1", new PosVect(0, 0, 1, 0), 2, 3.5f, 1.0f, 90.0f, NewWeaponsPlayer1, randomUnitClass);
                }
                else if (randomUnitClass == UnitClassEnum.HEAVY)
                {
                    Participants0.Players[p].Units[u] = new Unit(true, "Type2", new PosVect(0, 0, 1, 0), 3, 3.61f, 1.0f, 45.0f, NewWeaponsPlayer2, randomUnitClass);
                }
                else
                {
                    Participants0.Players[p].Units[u] = new Unit(true, "Type3", new PosVect(0, 0, 1, 0), 3, 3.62f, 1.0f, 90.0f, null, randomUnitClass);
                }
                Participants0.Players[p].Units[u].owner = Participants0.Players[p];
            }
        }
        Participants0.Players[LevelInfo.currentLevel.playerIndex].IsHuman = true;

        // Iterating backward lets RemoveAt drop empty teams without skipping the entry that slides
        // into a removed index.
        for (int p = Participants0.Players.Count - 1; p >= 0; p--)
        {
            if (Participants0.Players[p].Units.Length == 0)
                Participants0.Players.RemoveAt(p);
        }

        int spawnTeam = -1;
        // Example: spawn counts 2, 0, 3 and 1 leave three players, which take spawn lists 0, 2 and
        // 3.
        for (int p = 0; p < Participants0.Players.Count; p++)
        {
            // Spawn lists belong to the teams before the empty ones were removed, so spawnTeam
            // skips those.
            do spawnTeam++; while (numberOfUnitsInTeams[spawnTeam] == 0);
            for (int u = 0; u < Participants0.Players[p].Units.Length; u++)
            {
                PosVect position = new PosVect(0, 0, 0, 0);
                // The u-th spawn point of the team's list is used for the u-th unit.
                switch (spawnTeam)
                {
                    case 0: position = new PosVect(LevelInfo.currentLevel.player1SpawnPoints[u]); break;
                    case 1: position = new PosVect(LevelInfo.currentLevel.player2SpawnPoints[u]); break;
                    case 2: position = new PosVect(LevelInfo.currentLevel.player3SpawnPoints[u]); break;
                    case 3: position = new PosVect(LevelInfo.currentLevel.player4SpawnPoints[u]); break;
                }
                Participants0.Players[p].Units[u].PosVect = position;
            }
        }
    }
    #endregion

}
