using UnityEngine;

/// <summary>
/// Turn phase tracker. 0 turn start, 1 camera done, 2 shooting done, 3 decision ready, 4 input
/// applied, 5 point collision, 6 movement done, 7 line collision, 8 terrain collision, 9 collision
/// or shooting work done, 10 one side left, 11 tie, 12 initialization done, 13 ad hoc lock.
/// </summary>
public class GameState
{

    int FIGHTSCENESTATE;

    public bool GameLockedDueToMovement;
    public bool GameLockedDueToCameraMovement;
    
    public bool GameOver;


    public GameState()
    {
        GameLockedDueToMovement = false;
        GameLockedDueToCameraMovement = false;
        
        GameOver = false;

        FIGHTSCENESTATE = 0;
    }



    /// <summary>
    /// While the state is 13, every transition except AdHocLockFinished is ignored.
    /// </summary>
    public void AdHocLockStarted()
    {
        FIGHTSCENESTATE = 13;
    }

    public void AdHocLockFinished(int LastState)
    {
        FIGHTSCENESTATE = LastState;
    }

    public void InitializationDone()
    {
        if (FIGHTSCENESTATE != 13) //If MagnifierAdjustment() is active - ALL OTHER OPERATIONS ARE LOCKED!!!
        { FIGHTSCENESTATE = 12; }
    }

    public void AdjustingCameraDone()
    {
        if (FIGHTSCENESTATE != 13) //If MagnifierAdjustment() is active - ALL OTHER OPERATIONS ARE LOCKED!!!
        { FIGHTSCENESTATE = 1; }
    }

    /// <summary>
    /// A count of 0 or less leaves the state unchanged, unlike LastStepFinished, which sets 11.
    /// </summary>
    public void ShootingBeforeMovementIsDone(int NumberOfPlayersWithAliveUnits)
    {
        if (FIGHTSCENESTATE != 13) //If MagnifierAdjustment() is active - ALL OTHER OPERATIONS ARE LOCKED!!!
        {
            if (NumberOfPlayersWithAliveUnits > 1)
            {
                FIGHTSCENESTATE = 2;
            }
            else if (NumberOfPlayersWithAliveUnits == 1)
            {
                FIGHTSCENESTATE = 10;                 // Next state is 10  GAME OVER
            }
        }
    }

    public void InputOrAIDecisionIsReady()
    {
        if (FIGHTSCENESTATE != 13) //If MagnifierAdjustment() is active - ALL OTHER OPERATIONS ARE LOCKED!!!
        {
            FIGHTSCENESTATE = 3;
        }
    }

    public void InputIsApplied()
    {
        if (FIGHTSCENESTATE != 13) //If MagnifierAdjustment() is active - ALL OTHER OPERATIONS ARE LOCKED!!!
        {
            FIGHTSCENESTATE = 4;
        }
    }



    public void Collision()
    {
        if (FIGHTSCENESTATE != 13) //If MagnifierAdjustment() is active - ALL OTHER OPERATIONS ARE LOCKED!!!
        {
            FIGHTSCENESTATE = 5;
        }
    }


    public void MovementIsDone(bool _PointCollisionWillHappen, bool _TerrainCollisionWillHappen)
    {
        if (FIGHTSCENESTATE != 13) //If MagnifierAdjustment() is active - ALL OTHER OPERATIONS ARE LOCKED!!!
        {
            // Terrain only leads to 8; point collision, with or without terrain, leads to 5.
            if ((!_PointCollisionWillHappen && !_TerrainCollisionWillHappen))
            {
                FIGHTSCENESTATE = 6;
            }
            else if (_TerrainCollisionWillHappen && !_PointCollisionWillHappen)
            {
                TerrainLineCollision();
            }
            else
            {
                Collision();
            }
        }
    }

    public void LineCollision()
    {
        if (FIGHTSCENESTATE != 13) //If MagnifierAdjustment() is active - ALL OTHER OPERATIONS ARE LOCKED!!!
        {
            FIGHTSCENESTATE = 7;
        }
    }

    public void TerrainLineCollision()
    {
        if (FIGHTSCENESTATE != 13) //If MagnifierAdjustment() is active - ALL OTHER OPERATIONS ARE LOCKED!!!
        {
            FIGHTSCENESTATE = 8;
        }
    }


    public void WorkWithCollisionDone()
    {
        if (FIGHTSCENESTATE != 13) //If MagnifierAdjustment() is active - ALL OTHER OPERATIONS ARE LOCKED!!!
        {
            FIGHTSCENESTATE = 9;
        }
    }

    public void WorkWithLineCollisionDone()
    {
        if (FIGHTSCENESTATE != 13) //If MagnifierAdjustment() is active - ALL OTHER OPERATIONS ARE LOCKED!!!
        {
            FIGHTSCENESTATE = 9;
        }
    }

    public void WorkWithTerrainLineCollisionDone()
    {
        if (FIGHTSCENESTATE != 13) //If MagnifierAdjustment() is active - ALL OTHER OPERATIONS ARE LOCKED!!!
        {
            FIGHTSCENESTATE = 9;
        }
    }


    public void ShootingAfterMovementDone()
    {
        if (FIGHTSCENESTATE != 13) //If MagnifierAdjustment() is active - ALL OTHER OPERATIONS ARE LOCKED!!!
        {
            FIGHTSCENESTATE = 9;
        }
    }

    /// <summary>
    /// More than one player alive starts the next turn at 0. Negative counts change nothing.
    /// </summary>
    public void LastStepFinished(int NumberOfPlayersWithAliveUnits)
    {
        if (FIGHTSCENESTATE != 13) //If MagnifierAdjustment() is active - ALL OTHER OPERATIONS ARE LOCKED!!!
        {
            if (NumberOfPlayersWithAliveUnits > 1)
            {
                FIGHTSCENESTATE = 0;
            }
            else if (NumberOfPlayersWithAliveUnits == 1)
            {
                FIGHTSCENESTATE = 10;                 // Game over
            }
            else if (NumberOfPlayersWithAliveUnits == 0)
            {
                FIGHTSCENESTATE = 11;  // Tie - both players died
            }
        }
    }


    public int ReadFIGHTSCENESTATE()
    {
        return FIGHTSCENESTATE;
    }
}
