using UnityEngine;
using Xunit;

public class SmokeTests : GameTest
{
    [Fact]
    public void FightRunsToTheSummary()
    {
        var ms = EnterCombat();
        for (int i = 0; i < 200 && !BattleSummary.Me.summaryWindow.activeSelf; i++)
        {
            Until(() => BattleSummary.Me.summaryWindow.activeSelf || (ms.GameState0.ReadFIGHTSCENESTATE() == 2
                && ms.Participants0.Players[ms.ActivePlayerNumber].IsHuman), 120);
            if (BattleSummary.Me.summaryWindow.activeSelf) break;
            int open = ChaseMove();
            Engine.KeyUp(MoveKeys[open]);
            Engine.Frame(); Engine.Frame();
            System.Console.WriteLine($"iter {i} state {ms.GameState0.ReadFIGHTSCENESTATE()} active {ms.ActivePlayerNumber},{ms.ActiveUnitNumber} open {open} turns {BattleSummary.turns} alive {string.Join(",", System.Linq.Enumerable.Select(ms.Participants0.Players, p => System.Linq.Enumerable.Count(p.Units, u => u.IsAlive)))} head {ActiveUnit.PosVect.x},{ActiveUnit.PosVect.y},{ActiveUnit.PosVect.Vx},{ActiveUnit.PosVect.Vy}");
        }
        Assert.True(BattleSummary.Me.summaryWindow.activeSelf);
        System.Console.WriteLine(BattleSummary.Me.summaryLabel.text + " turns " + BattleSummary.turns);
    }
}
