/*
 * Picks the next movement tile for the computer-controlled active unit out of the nine candidate
 * tiles GetPossibleMoves2 returns. BrainSelectsPosition closes blocked tiles and keeps only tiles
 * with a crash-free path a few moves deep. It yields tiles other friendly units have reserved,
 * then prefers a tile from which a weapon can hit, else the open tile nearest the closest enemy,
 * else a random open tile. Berserker units go through BerserkerBrain, which rams any enemy in
 * reach first. Both store the open tiles reachable from the choice in the unit's
 * nextTurnEscapeTiles, whose count decides whether another unit's reservation is honoured.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class TheBrain : MonoBehaviour
{
    public List<Color> depthColors;

    /// <summary>
    /// Returns the first open tile, in index order, from which some weapon of the active unit gets
    /// a target from Targeting.SelectWeaponTarget1 with its out flag false, or -1 if none. Each
    /// tile becomes a PosVect that starts at the unit's head and has the step to that tile as its
    /// velocity.
    /// </summary>
    int CheckShootingOpportunities(PosBool[] Positions)
    {
        int ResultIndex = -1;

        int StartX = 0;
        int StartY = 0;

        PosVect[] ToTile = new PosVect[9];

        for (int i = 0; i < 9; i++)
        {
            // These are placeholder vectors; the next loop overwrites every one and expects
            // Positions to hold at least nine entries.
            ToTile[i] = new PosVect(-1, -1, -1, -1);
        }

        for (int PositionI = 0; PositionI < 9; PositionI++)
        {
            StartX = MechanicsScript.Inst.Participants0.Players[MechanicsScript.Inst.ActivePlayerNumber].Units[MechanicsScript.Inst.ActiveUnitNumber].HeadInt().x;
            StartY = MechanicsScript.Inst.Participants0.Players[MechanicsScript.Inst.ActivePlayerNumber].Units[MechanicsScript.Inst.ActiveUnitNumber].HeadInt().y;

            ToTile[PositionI].x = StartX;
            ToTile[PositionI].y = StartY;

            // The velocity is the step from head to tile; for example, head (5,5) and tile (6,7)
            // give (1,2).
            ToTile[PositionI].Vx = Positions[PositionI].x - StartX;
            ToTile[PositionI].Vy = Positions[PositionI].y - StartY;
        }

        Unit u = MechanicsScript.Inst.Participants0.Players[MechanicsScript.Inst.ActivePlayerNumber].Units[MechanicsScript.Inst.ActiveUnitNumber];

        for (int i = 0; i < 9; i++) // sprawdz kazde pole
        {
            if (Positions[i].b)// => mogę iść w to pole
            {
                for (int w = 0; w < u.Weapons.Length; w++) //sprawdz kazda bron
                {

                    bool b;
                    if (Targeting.SelectWeaponTarget1(u.Weapons[w], ToTile[i], 
                        MechanicsScript.Inst.ActivePlayerNumber, u, out b).x != -1 && !b)
                    {
                        ResultIndex = i;
                        return ResultIndex;
                    }
                }
            }

        }

        return ResultIndex;
    }

    /// <summary>
    /// Returns the index of the open tile nearest the closest living enemy. Enemy distances are
    /// measured from the tile at index 4 to each enemy's head plus velocity; tile distances then go
    /// to that enemy's current Head().
    /// </summary>
    int FindClosestPosition(PosBool[] Positions)
    {
        int ResultIndex = -1;

        float[,] DistancesFromEnemies = new float[4, 10];
        for (int p = 0; p < 4; p++)
        {
            for (int u = 0; u < 10; u++)
            {
                // This sentinel fills all slots for four players of ten units each; it is above
                // the starting minimum below, so an unfilled slot never wins.
                DistancesFromEnemies[p, u] = 666666667;
            }
        }

        for (int PI = 0; PI < MechanicsScript.Inst.Participants0.Players.Count; PI++)
        {
            if (PI != MechanicsScript.Inst.ActivePlayerNumber)
            {
                for (int UI = 0; UI < MechanicsScript.Inst.Participants0.Players[PI].Units.Length; UI++)
                {
                    Unit u = MechanicsScript.Inst.Participants0.Players[PI].Units[UI];

                    if (u.IsAlive)
                    { 
                        DistancesFromEnemies[PI, UI] = Vector2.Distance(new Vector2(Positions[4].x, Positions[4].y), new Vector2(u.PosVect.HeadInt().x + u.PosVect.Vx,
                            u.PosVect.HeadInt().y + u.PosVect.Vy));
                    }
                }
            }
        }

        float min = 100000000;
        // Stays (0,0) when no slot beats the starting minimum.
        int[] EnemyIndex = new int[2];

        for (int i = 0; i < 4; i++)
        {
            for (int j = 0; j < 10; j++)
            {
                if (DistancesFromEnemies[i, j] < min)
                {
                    min = DistancesFromEnemies[i, j];
                    EnemyIndex[0] = i;
                    EnemyIndex[1] = j;
                }
            }
        }

        float[] DistanceFromPosition = new float[9];

        for (int i = 0; i < 9; i++)
        {
            // Closed tiles keep this value, which is still below the starting minimum of the last
            // search, so with no open tile index 0 is returned; callers check that tile's b
            // themselves.
            DistanceFromPosition[i] = 77777778;
        }

        for (int i = 0; i < 9; i++)
        {
            if (Positions[i].b)
                DistanceFromPosition[i] = Vector2.Distance(new Vector2(Positions[i].x, Positions[i].y), MechanicsScript.Inst.Participants0.Players[EnemyIndex[0]].Units[EnemyIndex[1]].PosVect.Head());
        }

        float minDist = 200000000;
        int minDistIndex = -1;
        for (int i = 0; i < 9; i++)
        {
            if (DistanceFromPosition[i] < minDist)
            {
                minDist = DistanceFromPosition[i];
                minDistIndex = i;
            }
        }

        ResultIndex = minDistIndex;

        return ResultIndex;
    }
    /// <summary>
    /// Jeśli graniczy z kratką zarezerwowaną a ewentualna WYCZERPIE TABLICĘ,
    /// to usuń granice, które prowadzą do zarezerwowanej kratki i ustaw ją jako nie możliwa.
    /// </summary>
    /// <param name="toRemove">Sprawdzana pozycja</param>
    /// <param name="fromHere">Tablica kratek wokół jednostki</param>
    void RemoveOKPosition(PosBool toRemove, PosBool[] fromHere)
    {
        // Matching is by coordinates, so every copy of the tile in fromHere is closed and given
        // reason ESCAPE.
        for (int i = 0; i < fromHere.Length; i++)
        {
            if (fromHere[i].x == toRemove.x && fromHere[i].y == toRemove.y)
            {
                fromHere[i].b = false;

                fromHere[i].reason = TileLockEnum.ESCAPE;
            }
        }
    }

    /// <summary>
    /// Returns the chosen index into the candidate array, or -1 when nothing is chosen, and refills
    /// the unit's nextTurnEscapeTiles from the choice. The steps run in order: filter, yield
    /// reservations, emergency reopen, pick by shooting, distance or chance, second emergency
    /// reopen, then record escapes.
    /// </summary>
    public int BrainSelectsPosition()
    {
        int ResultIndex = -1;
        Unit u = MechanicsScript.Inst.Participants0.Players[MechanicsScript.Inst.ActivePlayerNumber].Units[MechanicsScript.Inst.ActiveUnitNumber];
        if(u.unitClass == UnitClassEnum.BERSERKER)
        {
            return BerserkerBrain(u);
        }

        // The true flag is passed only for the move from the current head; the escape and
        // lookahead calls pass false.
        PosBool[] Positions = MechanicsScript.Inst.GetPossibleMoves2(u, u.HeadInt(),
                new Int2(u.PosVect.Vx, u.PosVect.Vy), true);

        for (int i = 0; i < Positions.Length; i++)
        {
            // Blocked tiles are closed outright. The rest stay open only if
            // MovementWithoutCrashBerserker finds a path two further moves deep, so a tile leading
            // into a dead end is dropped.
            if (Positions[i].reason == TileLockEnum.ENEMY_UNIT || Positions[i].reason == TileLockEnum.FRIENDLY_UNIT ||
                Positions[i].reason == TileLockEnum.TERRAIN || Positions[i].reason == TileLockEnum.ANGLE || Positions[i].reason == TileLockEnum.SPEED)
            {
                Positions[i].b = false;
            }

            else
                Positions[i].b = MovementWithoutCrashBerserker(u, new Int2(Positions[i].x, Positions[i].y),
                new Int2(Positions[i].x - u.HeadInt().x, Positions[i].y - u.HeadInt().y), 2);
        }

        //1 redukcja wyboru:
        //remove every movement that soon would leave no good position to go

        List<PosBool> AvailableMoves = Positions.Where(a => a.b == true).ToList();

        //Take off multiple same positions of this unit
        AvailableMoves = AvailableMoves.Distinct().ToList();

        Unit[] Units = MechanicsScript.Inst.Participants0.Players[MechanicsScript.Inst.ActivePlayerNumber].Units;

        // For each other living friendly unit whose reservation covers an open tile, either that
        // unit loses the reservation or, when the tile is its only escape tile, it keeps it and
        // the tile is closed here. The loop runs backwards because entries are removed as it goes.
        for (int i = 0; i < Units.Length; i++)
        {
            if (Units[i].Exists && Units[i].IsAlive)
            {
                if (Units[i] == u)
                    continue;

                for (int p = AvailableMoves.Count - 1; p >= 0; p--)
                {
                    if (Units[i].TileReserved(AvailableMoves[p]))
                    {
                        if (Units[i].nextTurnEscapeTiles.Count == 1)
                        {
                            RemoveOKPosition(AvailableMoves[p], Positions);
                            AvailableMoves.Remove(AvailableMoves[p]);
                        }
                        else
                        {
                            Units[i].RemoveReservedTile(AvailableMoves[p]);
                        }
                    }
                }
            }
        }


        // Counts on Positions, where all closures were written.
        int counter = Positions.Where(a => a.b == true).Count();

        // Emergency step: with no open tile, CERTAIN_DEATH tiles are reopened, and the first
        // closed tile with any other reason is reopened whatever the line probe finds. The lists
        // only choose the log message, and the loop then stops.
        if (counter == 0)
        {
            Debug.Log("no possible moves");
            List<PosBool> withReason = Positions.Where(a => a.b == false).ToList();

            List<PosBool> onlyUnits = new List<PosBool>();
            List<PosBool> onlyTerrain = new List<PosBool>();
            List<PosBool> Reserved = new List<PosBool>();
            foreach (PosBool pos in withReason)
            {
                if (pos.reason == TileLockEnum.CERTAIN_DEATH)
                    pos.b = true;
                else
                {
                    // Probes the line from the head to the tile; hits on the Units layer are split
                    // into this player's units and others by looking them up in the active
                    // player's unit array.
                    RaycastHit2D[] ColliderArray = ProbeLines.ObjectsInRange(u.HeadInt(), pos.IntVer, u);

                    foreach (RaycastHit2D r in ColliderArray)
                    {
                        if (r.collider.gameObject.layer == LayerMask.NameToLayer("Units"))
                        {

                            if (MechanicsScript.Inst.Participants0.Players[MechanicsScript.Inst.ActivePlayerNumber].Units.Contains(r.collider.gameObject.GetComponent<UnitDisplay>().unitData))
                            {
                                Reserved.Add(pos);
                            }
                            else
                            {
                                onlyUnits.Add(pos);
                            }
                        }
                        else if (r.collider.gameObject.layer == LayerMask.NameToLayer("Terrain"))
                        {
                            onlyTerrain.Add(pos);
                        }

                    }

                    if (onlyUnits.Count > 0)
                    {
                        Debug.Log("Suicide: ram into enemy");
                        pos.b = true;
                        break;
                    }
                    else if (onlyTerrain.Count > 0)
                    {
                        Debug.Log("Suicide: terrain");
                        pos.b = true;
                        break;
                    }
                    else
                    {
                        Debug.Log("Suicide: friendly fire");
                        pos.b = true;
                        break;
                    }
                }
            }
        }
        u.nextTurnEscapeTiles.Clear();

        // A shooting tile wins only while the tile nearest the enemy is open;
        // CheckShootingOpportunities runs twice, once to test and once to fetch the index.
        if (CheckShootingOpportunities(Positions) != -1 && Positions[FindClosestPosition(Positions)].b == true)
        {
            ResultIndex = CheckShootingOpportunities(Positions);
            Debug.Log("AI (" + MechanicsScript.Inst.ActivePlayerNumber.ToString() + "," + MechanicsScript.Inst.ActiveUnitNumber.ToString() + ") wybiera pozycję pozwalającą na strzał");
        }

        else
        {
            // Open tiles with reason NONE are closed as CERTAIN_DEATH when
            // Targeting.SomethingWillKillMe reports a threat to the move from head to tile. Tiles
            // reopened in the emergency step keep their reason and skip this check.
            for (int i = 0; i < Positions.Length; i++)
            {
                if (Positions[i].b && Positions[i].reason == TileLockEnum.NONE)
                {
                    PosVect pv = new PosVect(u.HeadInt().x, u.HeadInt().y, Positions[i].x - u.HeadInt().x, Positions[i].y - u.HeadInt().y);
                    if(Targeting.SomethingWillKillMe(u,pv))
                    {
                        Positions[i].b = false;
                        Positions[i].reason = TileLockEnum.CERTAIN_DEATH;
                    }
                }
            }
            // Over nine entries FindClosestPosition never returns -1, so the b test is what
            // rejects a closed nearest tile.
            if (FindClosestPosition(Positions) != -1 && Positions[FindClosestPosition(Positions)].b == true)
            {
                ResultIndex = FindClosestPosition(Positions);

            }
            else
            {
                // Random fallback: counter holds the number of open tiles, and the draw picks the
                // RandomIndex-th open one by adding one for each closed tile passed. For example,
                // with b = [F,T,F,T], draw 1 becomes 2 then 3 and matches index 3, while draw 0
                // matches index 1.
                counter = 0;

                for (int i = 0; i < 9; i++)
                {
                    if (Positions[i].b)
                        counter++;
                }

                // With no open tile the draw runs from 0 to 8, but no index matches, so
                // ResultIndex stays -1.
                if (counter == 0)
                    counter = 9;

                int RandomIndex = 0;

                // Random.Range with int arguments excludes the upper bound, so RandomIndex is
                // drawn from 0 to counter - 1.
                RandomIndex = UnityEngine.Random.Range(0, counter);

                for (int i = 0; i < 9; i++)
                {
                    if (Positions[i].b)
                    {
                        if (i == (RandomIndex))
                            ResultIndex = RandomIndex;
                    }
                    else
                        RandomIndex++;
                }

            }
        }

                // Second emergency step: only CERTAIN_DEATH tiles are reopened here and other
                // closed reasons stay closed, so if there are none of those the nearest tile is
                // closed and ResultIndex keeps its value.
                counter = Positions.Where(a => a.b == true).Count();

                if (counter == 0)
                {
                    Debug.Log("no possible moves 2");
                    List<PosBool> withReason = Positions.Where(a => a.b == false).ToList();

                    List<PosBool> onlyUnits = new List<PosBool>();
                    List<PosBool> onlyTerrain = new List<PosBool>();
                    List<PosBool> Reserved = new List<PosBool>();
                    foreach (PosBool pos in withReason)
                    {
                        if (pos.reason == TileLockEnum.CERTAIN_DEATH)
                            pos.b = true;
                    }
                    // With no way out, the reopened tile nearest the enemy is taken.
                    int closest = FindClosestPosition(Positions);
                    if (Positions[closest].b)
                        ResultIndex = closest;
                }

                u.nextTurnEscapeTiles.Clear();

                try
                {
                    // Recomputes moves from the chosen tile with the chosen velocity; open tiles
                    // become the unit's next-turn escape tiles. A ResultIndex of -1 makes the
                    // indexing throw; the catch logs it and -1 is returned with no escape tiles.
                    Positions = MechanicsScript.Inst.GetPossibleMoves2(u, new Int2(Positions[ResultIndex].x, Positions[ResultIndex].y),
                        new Int2(Positions[ResultIndex].x - u.HeadInt().x, Positions[ResultIndex].y - u.HeadInt().y), false);

                    for (int i = 0; i < Positions.Length; i++) //find in the rest of free tiles(that are available for movement) tiles available for escape
                    {
                        if (Positions[i].b)
                        {
                            u.nextTurnEscapeTiles.Add(new Int2(Positions[i].x, Positions[i].y));
                        }
                    }
                }
                catch (Exception e)
                {
                    Debug.Log(e.Message + " " + ResultIndex);
                }
            

        return ResultIndex;
    }

    /// <summary>
    /// Chooses a move for a berserker: the nearest tile holding an enemy is returned at once, with
    /// no escape tiles recorded. Otherwise it filters as BrainSelectsPosition does, leaving enemy
    /// tiles to the lookahead, and takes the open tile nearest the closest enemy, or -1.
    /// </summary>
    public int BerserkerBrain(Unit u)
    {
        u.nextTurnEscapeTiles.Clear();

        int ResultIndex = -1;

        PosBool[] Positions = MechanicsScript.Inst.GetPossibleMoves2(u, u.HeadInt(),
                new Int2(u.PosVect.Vx, u.PosVect.Vy), true);

        // An enemy tile 11000 or more from the head is not chosen.
        float min = 11000f;
        int minIndex = -1;

		for (int i = 0; i < Positions.Length; i++)
        {
			if(Positions[i].reason == TileLockEnum.ENEMY_UNIT)
			{
				float dist = Vector3.Distance(Positions[i].V3, u.HeadV3);
				if(dist<min)
				{
					min = dist;
					minIndex = i;
				}
			}
			else if(Positions[i].reason == TileLockEnum.NONE)
			{
				Positions[i].b = true;
			}
			else
			{
				Positions[i].b = false;
			}
        }

		if(minIndex!=-1)//if enemyUnit in my way, kill him
		{
			Positions[minIndex].b = true;
			u.nextTurnEscapeTiles.Clear();
			return minIndex;
		}

        //1 redukcja wyboru:
        List<PosBool> AvailableMoves = Positions.Where(a => a.b == true).ToList();

        // AvailableMoves comes from the NONE-only marking above, before the lookahead below
        // re-marks Positions, so the reservation checks see that earlier set.
        AvailableMoves = AvailableMoves.Distinct().ToList();

        Unit[] Units = MechanicsScript.Inst.Participants0.Players[MechanicsScript.Inst.ActivePlayerNumber].Units;

        // Re-marks every tile: blocked reasons close it and the rest depend on the two-deep
        // lookahead, replacing the NONE-only marking.
        for (int i = 0; i < Positions.Length; i++)
        {
            if (Positions[i].reason == TileLockEnum.FRIENDLY_UNIT || Positions[i].reason == TileLockEnum.TERRAIN 
                || Positions[i].reason == TileLockEnum.ANGLE || Positions[i].reason == TileLockEnum.SPEED)
            {
                Positions[i].b = false;
            }

            else
                Positions[i].b = MovementWithoutCrashBerserker(u, new Int2(Positions[i].x, Positions[i].y), 
                    new Int2(Positions[i].x - u.HeadInt().x, Positions[i].y - u.HeadInt().y), 2);
        }

        // Same reservation rule as in BrainSelectsPosition, with log lines added.
        for (int i = 0; i < Units.Length; i++)
        {
            if (Units[i].Exists && Units[i].IsAlive)
            {
                if (Units[i] == u)
                    continue;

                for (int p = AvailableMoves.Count - 1; p >= 0; p--)
                {
                    if (Units[i].TileReserved(AvailableMoves[p]))
                    {
                        if (Units[i].nextTurnEscapeTiles.Count == 1)
                        {
                            RemoveOKPosition(AvailableMoves[p], Positions);
                            AvailableMoves.Remove(AvailableMoves[p]);
                            Debug.Log("removed possible movement because of reserved positions. remaining: " + AvailableMoves.Count);
                        }
                        else
                        {
                            Debug.Log("removing reserved tile " + AvailableMoves.Count);
                            Units[i].RemoveReservedTile(AvailableMoves[p]);
                        }
                    }
                }
            }
        }

        int counter = Positions.Where(a => a.b == true).Count();

        // Emergency step: the first closed tile is reopened whatever the probe finds; unlike
        // BrainSelectsPosition, no CERTAIN_DEATH tiles are reopened first.
        if (counter == 0)
        {
            List<PosBool> withReason = Positions.Where(a => a.b == false).ToList();

            List<PosBool> onlyUnits = new List<PosBool>();
            List<PosBool> onlyTerrain = new List<PosBool>();
            List<PosBool> Reserved = new List<PosBool>();
            foreach (PosBool pos in withReason)
            {
                RaycastHit2D[] ColliderArray = ProbeLines.ObjectsInRange(u.HeadInt(), pos.IntVer, u);

                foreach (RaycastHit2D r in ColliderArray)
                {
                    if (r.collider.gameObject.layer == LayerMask.NameToLayer("Units"))
                    {

                        if (MechanicsScript.Inst.Participants0.Players[MechanicsScript.Inst.ActivePlayerNumber].Units.Contains(r.collider.gameObject.GetComponent<UnitDisplay>().unitData))
                        {
                            Reserved.Add(pos);
                        }
                        else
                        {
                            onlyUnits.Add(pos);
                        }
                    }
                    else if (r.collider.gameObject.layer == LayerMask.NameToLayer("Terrain"))
                    {
                        onlyTerrain.Add(pos);
                    }

                }

                if (onlyUnits.Count > 0)
                {
                    Debug.Log("Suicide: ram into enemy");
                    pos.b = true;
                    break;
                }
                else if (onlyTerrain.Count > 0)
                {
                    Debug.Log("Suicide: terrain");
                    pos.b = true;
                    break;
                }
                else
                {
                    Debug.Log("Suicide: friendly fire");
                    pos.b = true;
                    break;
                }
            }
        }

        // Runs after the emergency step, so a reopened tile with reason NONE can be closed again
        // here as CERTAIN_DEATH.
        for (int i = 0; i < Positions.Length; i++)
        {
            if (Positions[i].b && Positions[i].reason == TileLockEnum.NONE) //correct bc of removing reserved tiles above
            {
                PosVect pv = new PosVect(u.HeadInt().x, u.HeadInt().y, Positions[i].x - u.HeadInt().x, Positions[i].y - u.HeadInt().y);

                if (Targeting.SomethingWillKillMe(u, pv))
                {
                    Positions[i].b = false;
                    Positions[i].reason = TileLockEnum.CERTAIN_DEATH;
                }
            }
        }


        Dictionary<int, Vector2> distances = new Dictionary<int, Vector2>();

		// Takes the nearest tile to the closest enemy only if it is open, otherwise leaves -1;
		// there is no random fallback here.
		if(FindClosestPosition(Positions) != -1 && Positions[FindClosestPosition(Positions)].b == true)
		{
			ResultIndex = FindClosestPosition(Positions);
		}

        // Recomputes moves from the chosen tile; enemy tiles count as escapes and terrain tiles do
        // not, and the open ones fill nextTurnEscapeTiles.
        if(ResultIndex != -1)
        {
            Positions = MechanicsScript.Inst.GetPossibleMoves2(u, new Int2(Positions[ResultIndex].x, Positions[ResultIndex].y),
            new Int2(Positions[ResultIndex].x - u.HeadInt().x, Positions[ResultIndex].y - u.HeadInt().y), false);

            for (int i = 0; i < Positions.Length; i++)
            {
                if (Positions[i].reason == TileLockEnum.ENEMY_UNIT)
                {
                    Positions[i].b = true;
                }
                if (Positions[i].reason == TileLockEnum.TERRAIN)
                {
                    Positions[i].b = false;
                }
            }

            u.nextTurnEscapeTiles.Clear();

            for (int i = 0; i < Positions.Length; i++)
            {
                if (Positions[i].b)
                {
                    u.nextTurnEscapeTiles.Add(new Int2(Positions[i].x, Positions[i].y));
                }
            }
        }
        

        return ResultIndex;
    }

    /// <summary>
    /// Returns whether moving from currentPos with velocity argument to avoids a dead end. At depth
    /// 0, more than one open next tile is needed. Above 0, some open next tile must pass at depth -
    /// 1, with the tile minus currentPos as its velocity. From BrainSelectsPosition, depth 2 means
    /// tile T passes if some path T, S, S2 exists with at least two open tiles after S2. Berserkers
    /// count enemy tiles as open, and terrain is always closed.
    /// </summary>
    bool MovementWithoutCrashBerserker(Unit unit, Int2 currentPos, Int2 to, int depth)
    {
        PosBool[] Positions = MechanicsScript.Inst.GetPossibleMoves2(unit,
        currentPos, to, false);

        
        for (int i = 0; i < Positions.Length; i++)
        {
            if(unit.unitClass == UnitClassEnum.BERSERKER && Positions[i].reason == TileLockEnum.ENEMY_UNIT)
            {
                Positions[i].b = true;
            }

            if (Positions[i].reason == TileLockEnum.TERRAIN)
            {
                Positions[i].b = false;
            }
        }

		// No open tile means a crash at this level, so the result is false.
		if (Positions.Where(a => a.b == true).Count() == 0)
            return false;

        int counter = 0;

        // Recursion stops at the first open tile whose deeper path succeeds.
        if (depth > 0)
        {
            for (int i = 0; i < Positions.Length; i++) //kolejne spoty continue checking
            {
                if (!Positions[i].b)
                    continue;
                if (MovementWithoutCrashBerserker(unit, new Int2(Positions[i].x, Positions[i].y), 
                    new Int2(Positions[i].x - currentPos.x, Positions[i].y - currentPos.y), depth - 1))
                {
                    return true;
                }
            }
        }
        else
        {
            for (int i = 0; i < Positions.Length; i++)
            {
                if (Positions[i].b)
                    counter++;
            }

            if (counter > 1)
                return true;
        }
        return false;
    }
}
