using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class TurnAndAiTests : GameTest
{
    internal static int[][] U(params int[][] units) => units;
    internal static void Key(KeyCode k) { Engine.KeyUp(k); Engine.Frame(); Engine.Frame(); }
    internal static Unit Unit(int p, int u) => MechanicsScript.Inst.Participants0.Players[p].Units[u];
    internal static int[] Pv(Unit u) => new[] { u.PosVect.x, u.PosVect.y, u.PosVect.Vx, u.PosVect.Vy };
    static bool Over() => BattleSummary.Me.summaryWindow.activeSelf;
    static Button Undo => BattleSummary.Me.UndoButton;

    // Job 11: units move in turn, a dead one is skipped, the turn count grows after the last player
    [Fact]
    public void NextLivingUnitMovesAndTurnsAreCounted()
    {
        Spec(UnitClassEnum.LIGHT, new[] { new[] { 0, 5, 8, 1 } }, U(new[] { 0, 2, 0, 2 }, new[] { -8, -2, 2, 0 }), U(new[] { 8, -8, -2, 0 }));
        var ms = EnterCombat();
        UntilHumanInput();
        Assert.Equal((0, 0, 1), (ms.ActivePlayerNumber, ms.ActiveUnitNumber, BattleSummary.turns));
        Key(KeyCode.W); // boxed in by the wall: crashes
        UntilHumanInput();
        Assert.False(Unit(0, 0).IsAlive);
        Assert.Equal((0, 1, 1), (ms.ActivePlayerNumber, ms.ActiveUnitNumber, BattleSummary.turns));
        Key(KeyCode.W);
        UntilHumanInput(); // the AI moved, the dead unit is skipped in the new turn
        Assert.NotEqual(new[] { 8, -8, -2, 0 }, Pv(Unit(1, 0)));
        Assert.Equal((0, 1, 2), (ms.ActivePlayerNumber, ms.ActiveUnitNumber, BattleSummary.turns));
        Assert.False(Over());
    }

    // Job 11: one side left ends the fight, WIN when the human survives (shot first), else LOSE (shot by the AI)
    [Theory]
    [InlineData(new[] { 0, 0, 2, 0 }, new[] { 7, 0, -2, 0 }, "WIN", "LOSSES: 0\nTURNS: 1")]
    [InlineData(new[] { 0, 0, 0, 2 }, new[] { 6, 2, -2, 0 }, "LOSE", "KILLS: 0\nLOSSES: 1\nTURNS: 1")]
    public void OneSideLeftEndsTheFight(int[] human, int[] ai, string result, string summary)
    {
        Spec(UnitClassEnum.LIGHT, null, U(human), U(ai));
        EnterCombat();
        if (result == "LOSE") { UntilHumanInput(); Key(KeyCode.X); }
        Until(Over);
        Assert.Equal(summary, BattleSummary.Me.summaryLabel.text);
        Assert.Equal(result == "WIN", BattleSummary.Me.stars[0].enabled);
        Assert.Contains(Log, l => l.Contains("levelCompleted") && l.Contains("combatResult=" + result));
    }

    // Job 11 + TheBrain's last resort: an AI heavy boxed in by terrain rams the human berserker on
    // its first tile; both die at an angle over 45 degrees: nobody left is a DRAW
    [Fact]
    public void NobodyLeftIsADraw()
    {
        Spec(UnitClassEnum.BERSERKER, new[] { new[] { 6, 0, 5, 20 }, new[] { 3, 4, 1, 3 }, new[] { 3, -3, 1, 3 } }, U(new[] { 2, -3, 0, 2 }), U(new[] { -3, 0, 3, 0 }));
        Scenes.Specs[0].Classes.Add(UnitClassEnum.HEAVY); // the draws give the AI a heavy
        var ms = EnterCombat();
        UntilHumanInput();
        Key(KeyCode.S); // the berserker stops at (2,1), heading up
        Until(Over);
        Assert.Equal(UnitClassEnum.HEAVY, Unit(1, 0).unitClass);
        Assert.Equal(new[] { 0, 0, 2, 1 }, Pv(Unit(1, 0)));
        Assert.False(Unit(0, 0).IsAlive || Unit(1, 0).IsAlive);
        Assert.Contains("no possible moves", Log);
        Assert.Equal(11, ms.GameState0.ReadFIGHTSCENESTATE());
        Assert.Equal("KILLS: 1\nLOSSES: 1\nTURNS: 1", BattleSummary.Me.summaryLabel.text);
        Assert.False(BattleSummary.Me.stars[0].enabled);
        Assert.Contains(Log, l => l.Contains("combatResult=DRAW"));
    }

    // Job 12: after a move with no shot, Undo flies the unit back and restores position and speed
    [Fact]
    public void UndoFliesTheUnitBack()
    {
        Spec(UnitClassEnum.LIGHT, null, U(new[] { -8, -2, 2, 0 }, new[] { -8, 2, 2, 0 }), U(new[] { 8, 2, -2, 0 }));
        var ms = EnterCombat();
        UntilHumanInput();
        Assert.False(Undo.interactable);
        Key(KeyCode.D);
        UntilHumanInput();
        Assert.Equal(1, ms.ActiveUnitNumber);
        Assert.Equal(new[] { -6, -2, 3, 0 }, Pv(Unit(0, 0)));
        Engine.Frame();
        Assert.True(Undo.interactable);
        Press("Undo");
        Until(() => !ms.GameState0.GameLockedDueToMovement && !ms._BackupFUM.UndoInProgress);
        Assert.Equal((0, 0), (ms.ActivePlayerNumber, ms.ActiveUnitNumber));
        Assert.Equal(new[] { -8, -2, 2, 0 }, Pv(Unit(0, 0)));
        Assert.Equal(new Vector3(-6, -2, 0), Unit(0, 0).display.transform.position);
        Assert.False(Undo.interactable);
        Key(KeyCode.W); // the unit moves again from where it was
        UntilHumanInput();
        Assert.Equal(new[] { -6, -2, 2, 1 }, Pv(Unit(0, 0)));
        Assert.Equal(new Vector3(-4, -1, 0), Unit(0, 0).display.transform.position);
    }

    // Job 12 rules: no undo before any move, after a move with a shot, after the AI moved, during or after an undo
    [Fact]
    public void UndoOnlyAfterAnOwnMoveWithoutShot()
    {
        Spec(UnitClassEnum.LIGHT, null, U(new[] { 0, 0, 2, 0 }, new[] { -8, 8, 2, 0 }), U(new[] { 10, 0, -2, 0 }, new[] { 10, -10, 0, -2 }));
        var ms = EnterCombat();
        var b = ms._BackupFUM;
        bool Possible() => b.IsUndoMovePossible(ms.GameState0, ms.Participants0, ms.ActivePlayerNumber);
        UntilHumanInput();
        Assert.False(Possible());
        Key(KeyCode.D); // moves within range and shoots
        UntilHumanInput();
        Assert.False(Unit(1, 0).IsAlive);
        Assert.True(b.DidShootAfterMove);
        Assert.False(Possible());
        BattleSummary.Me.Unod(); // ignored
        Assert.Equal((0, 1), (ms.ActivePlayerNumber, ms.ActiveUnitNumber));
        Assert.Equal(new[] { 2, 0, 3, 0 }, Pv(Unit(0, 0)));
        Key(KeyCode.S);
        UntilHumanInput(); // the AI moved last
        Assert.Equal((0, 0), (ms.ActivePlayerNumber, ms.ActiveUnitNumber));
        Assert.False(b.DidShootAfterMove);
        Assert.False(Possible());
        Key(KeyCode.S);
        UntilHumanInput();
        Assert.True(Possible());
        BattleSummary.Me.Unod();
        Assert.True(b.UndoInProgress);
        Assert.False(Possible());
        Until(() => !b.UndoInProgress);
        Assert.False(Possible()); // back in place: nothing left to undo
    }

    // Job 10: an AI berserker rams the human unit on its path
    [Fact]
    public void AiBerserkerRamsTheEnemy()
    {
        Spec(UnitClassEnum.BERSERKER, null, U(new[] { 3, -3, 0, 2 }), U(new[] { -2, 0, 2, 0 }));
        EnterCombat();
        UntilHumanInput();
        Key(KeyCode.S); // the human stops on the berserker's path at (3,1)
        Until(Over);
        Assert.False(Unit(0, 0).IsAlive);
        Assert.True(Unit(1, 0).IsAlive);
        Assert.Equal(new[] { 0, 0, 3, 1 }, Pv(Unit(1, 0)));
        Assert.Equal(1, AudioManager.Me.ram.timesPlayed);
        Assert.Contains(Log, l => l.Contains("fragRam") && l.Contains("victimIsHuman=True"));
        Assert.Contains(Log, l => l.Contains("combatResult=LOSE"));
    }

    // TheBrain rules on built situations: a shot first, else the tile nearest the enemy, certain death
    // and a teammate's only escape tile avoided, a berserker rams
    [Theory]
    [InlineData(UnitClassEnum.LIGHT, new[] { 10, 4, 0, 2 }, -1, 2)] // nearest the enemy
    [InlineData(UnitClassEnum.LIGHT, new[] { 10, 4, 0, 2 }, 2, 5)] // its only escape tile is the teammate's
    [InlineData(UnitClassEnum.LIGHT, new[] { 5, -1, 0, -2 }, -1, 7)] // a shot rather than the nearest (8)
    [InlineData(UnitClassEnum.LIGHT, new[] { 2, 6, 0, -2 }, -1, 7)] // nearest (1) is in the enemy's cone
    [InlineData(UnitClassEnum.BERSERKER, new[] { 3, -1, 0, 2 }, -1, 2)] // ram the enemy on tile 2
    public void BrainPicksATile(UnitClassEnum c, int[] human, int reserved, int expected)
    {
        Spec(c, null, U(human), U(new[] { -2, 0, 2, 0 }, new[] { -12, -12, 0, -2 }));
        var ms = EnterCombat();
        UntilHumanInput();
        ms.ActivePlayerNumber = 1;
        if (reserved >= 0) Unit(1, 1).nextTurnEscapeTiles.Add(new Int2(2 + Halp.PositionIndexToDXDY(reserved).x, Halp.PositionIndexToDXDY(reserved).y));
        int chosen = ms.ScriptHolder.GetComponent<TheBrain>().BrainSelectsPosition();
        ms.ActivePlayerNumber = 0;
        Assert.Equal(expected, chosen);
        if (c == UnitClassEnum.BERSERKER) return;
        // Next turn's escape tiles lie around the chosen tile plus the new velocity, 2 * tile from head (0,0).
        Int2 next = new Int2(2 * (2 + Halp.PositionIndexToDXDY(chosen).x), 2 * Halp.PositionIndexToDXDY(chosen).y);
        Assert.NotEmpty(Unit(1, 0).nextTurnEscapeTiles);
        Assert.All(Unit(1, 0).nextTurnEscapeTiles, t => Assert.True(Mathf.Abs(t.x - next.x) <= 1 && Mathf.Abs(t.y - next.y) <= 1));
    }

    [Fact] // TheBrain: with every tile certain death (two heavies' guns cover them) and no shot, it still takes the tile nearest the enemy
    public void BrainTakesCertainDeathOverNoMove()
    {
        Spec(UnitClassEnum.HEAVY, null, U(new[] { 5, -2, 0, 2 }, new[] { -1, 2, 2, 0 }), U(new[] { -2, 0, 2, 0 }, new[] { -12, -12, 0, -2 }));
        var ms = EnterCombat();
        UntilHumanInput();
        ms.ActivePlayerNumber = 1;
        foreach (Weapon w in Unit(1, 0).Weapons) w.Range = -1; // nothing in reach
        int chosen = ms.ScriptHolder.GetComponent<TheBrain>().BrainSelectsPosition();
        ms.ActivePlayerNumber = 0;
        Assert.Equal(0, chosen);
    }

    // GameState: state 13 ignores every step but AdHocLockFinished; MovementIsDone's three outcomes; end states
    [Fact]
    public void GameStateTransitions()
    {
        var g = new GameState();
        g.AdHocLockStarted();
        g.InitializationDone(); g.AdjustingCameraDone(); g.ShootingBeforeMovementIsDone(1); g.InputOrAIDecisionIsReady();
        g.InputIsApplied(); g.Collision(); g.MovementIsDone(false, false); g.LineCollision(); g.TerrainLineCollision();
        g.WorkWithCollisionDone(); g.WorkWithLineCollisionDone(); g.WorkWithTerrainLineCollisionDone(); g.ShootingAfterMovementDone(); g.LastStepFinished(0);
        Assert.Equal(13, g.ReadFIGHTSCENESTATE());
        g.AdHocLockFinished(4);
        Assert.Equal(4, g.ReadFIGHTSCENESTATE());
        foreach (var (point, terrain, state) in new[] { (false, false, 6), (false, true, 8), (true, false, 5), (true, true, 5) })
        {
            g.MovementIsDone(point, terrain);
            Assert.Equal(state, g.ReadFIGHTSCENESTATE());
        }
        g.LastStepFinished(2); Assert.Equal(0, g.ReadFIGHTSCENESTATE());
        g.ShootingBeforeMovementIsDone(0); Assert.Equal(0, g.ReadFIGHTSCENESTATE());
        g.ShootingBeforeMovementIsDone(2); Assert.Equal(2, g.ReadFIGHTSCENESTATE());
        g.ShootingBeforeMovementIsDone(1); Assert.Equal(10, g.ReadFIGHTSCENESTATE());
        g.LastStepFinished(0); Assert.Equal(11, g.ReadFIGHTSCENESTATE());
    }
}
