using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class MoveRulesTests : GameTest
{
    /// <summary>Spec's situation, up to the human's first move.</summary>
    MechanicsScript Fight(UnitClassEnum c, string mine, string theirs, string terrain, System.Action<MechanicsScript> afterSetup = null)
    {
        Spec(c, mine, theirs, terrain);
        var ms = EnterCombat();
        afterSetup?.Invoke(ms);
        UntilHumanInput();
        return ms;
    }

    /// <summary>A heavy at head (0,0) flying (1,0); a friendly at (2,-1), an enemy at (2,0), terrain at (2,1).</summary>
    MechanicsScript HeavyScene() => Fight(UnitClassEnum.HEAVY, "-1 0 1 0; 2 -3 0 2", "4 0 -2 0", "2 1 1 1");

    static string Reasons(PosBool[] a) => string.Join(" ", a.Select(p => (p.b ? "+" : "-") + p.reason));
    static Int2 I(int x, int y) => new Int2(x, y);
    static void Same(Int2 e, Int2 a) => Assert.Equal((e.x, e.y), (a.x, a.y));
    static Unit Enemy(MechanicsScript ms) => ms.Participants0.Players[1].Units[0];

    [Fact] // ShowAvailablePositions: speed and angle locks, terrain, friendly and enemy tiles; a berserker may enter the enemy; only-conditional tiles reopen
    public void AvailablePositionsTellWhyEachTileIsBlocked()
    {
        var ms = HeavyScene();
        Unit u = ActiveUnit;
        var a = ms.ShowAvailablePositions(u, ms.Participants0);
        Assert.Equal("-ANGLE +NONE -TERRAIN -SPEED +NONE -ENEMY_UNIT -ANGLE +NONE -FRIENDLY_UNIT", Reasons(a));
        Same(I(1, 0), a[5].CollidedUnitIndexes);
        Same(I(2, 0), a[5].CollisionLocation);
        Same(I(0, 1), a[8].CollidedUnitIndexes);
        u.unitClass = UnitClassEnum.BERSERKER;
        Assert.Equal("+ENEMY_UNIT", Reasons(ms.ShowAvailablePositions(u, ms.Participants0)).Split(' ')[5]);
        Unit friend = ms.Participants0.Players[0].Units[1];
        friend.PosVect = new PosVect(1, -2, 0, 2); // its head (1,0) on the way to the enemy's tile, its avatar left behind
        Assert.Equal("-FRIENDLY_UNIT", Reasons(ms.ShowAvailablePositions(u, ms.Participants0)).Split(' ')[5]);
        friend.PosVect = new PosVect(2, -3, 0, 2);
        u.unitClass = UnitClassEnum.HEAVY;
        var wall = new GameObject("TWall") { layer = 9 };
        wall.transform.position = new Vector3(1, 0, 0);
        wall.AddComponent<BoxCollider2D>().size = new Vector2(1, 5);
        Assert.Equal("-ANGLE +CONDITIONAL +CONDITIONAL -SPEED +CONDITIONAL +CONDITIONAL -ANGLE +CONDITIONAL +CONDITIONAL", Reasons(ms.ShowAvailablePositions(u, ms.Participants0)));
    }

    [Fact] // ProbeLines.CheckTerrainCollision: the nearest collider on the line decides TERRAIN, FRIENDLY_UNIT, ENEMY_UNIT or NONE
    public void ProbeLinesNameTheNearestBlocker()
    {
        HeavyScene();
        Unit u = ActiveUnit;
        TileLockEnum Probe(int x0, int y0, int x1, int y1) => ProbeLines.CheckTerrainCollision(I(x0, y0), I(x1, y1), u);
        Assert.Equal(TileLockEnum.FRIENDLY_UNIT, Probe(0, 0, 1, 1)); // its own collider counts unless turned off, as the game does
        u.display.myCollider.enabled = false;
        Assert.Equal(TileLockEnum.NONE, Probe(0, 0, 1, 1));
        Assert.Equal(TileLockEnum.TERRAIN, Probe(0, 0, 2, 1));
        Assert.Equal(TileLockEnum.ENEMY_UNIT, Probe(0, 0, 2, 0));
        Assert.Equal(TileLockEnum.FRIENDLY_UNIT, Probe(0, 0, 2, -1));
        Assert.Equal(TileLockEnum.FRIENDLY_UNIT, Probe(2, -3, 2, 3));
        Assert.Equal(TileLockEnum.TERRAIN, Probe(2, 3, 2, -3));
        Assert.Equal(TileLockEnum.NONE, Probe(0, 0, 0, -3));
    }

    [Fact] // Targeting: range, arc, terrain and a friendly in the line of fire; a head-on berserker is only a ricochet
    public void TargetingPicksOnlyAClearShot()
    {
        // The human's light moves to (5,4) and then faces the enemy at (5,0), made a berserker flying (0,2): head-on.
        var ms = Fight(UnitClassEnum.LIGHT, "5 8 0 -2; 3 -2 2 0", "5 -2 0 2", "7 0 1 1", m => Enemy(m).unitClass = UnitClassEnum.BERSERKER);
        Unit s = ActiveUnit, e = Enemy(ms);
        Engine.KeyUp(KeyCode.S);
        Until(() => e.display.ricochetEmitter.rate == 10, 2);
        Assert.True(s.display.weaponObjects[0].PS.isPlaying);
        UntilHumanInput();
        Assert.True(e.IsAlive);
        Assert.Equal(0, BattleSummary.kills);
        string Target(int hx, int hy, int vx, int vy)
        {
            Int2 t = Targeting.SelectWeaponTarget1(s.Weapons[0], new PosVect(hx - vx, hy - vy, vx, vy), 0, s, out bool pointless);
            return t.x == -1 ? "none" : pointless ? "ricochet" : "hit";
        }
        Assert.Equal("ricochet", Target(5, 4, 0, -2));
        Assert.Equal("hit", Target(1, 0, 2, 0));     // side-on, range 4
        Assert.Equal("none", Target(0, 0, 2, 0));    // range 5
        Assert.Equal("hit", Target(1, 1, 2, 0));     // 14 degrees off
        Assert.Equal("none", Target(1, -1, 2, 0));   // 14 degrees off, the friendly at (5,-2) in the arc as well
        Assert.Equal("none", Target(3, -1, 2, 0));   // 27 degrees off
        Assert.Equal("none", Target(9, 0, -2, 0));   // terrain between
        Assert.Equal("none", Target(5, -4, 0, 2));   // the friendly at (5,-2) between
    }

    [Fact] // Targeting: a friendly blocks only the enemies within the dispersion angle of it, on either side, each enemy checked; u never blocks itself; a berserker weighs its real attackers, their lines of fire and their guns; a sloped line finds the unit on it
    public void TargetingWeighsEveryEnemyAgainstEveryFriendly()
    {
        // A and G far off, the friendly F at head (4,2), the enemies at heads (4,-2) and (4,-3); terrain at (0,6).
        var ms = Fight(UnitClassEnum.LIGHT, "-10 -10 0 2; 4 0 0 2; -14 -10 0 2", "6 -2 -2 0; 6 -3 -2 0", "0 6 1 1");
        Unit[] h = ms.Participants0.Players[0].Units, e = ms.Participants0.Players[1].Units;
        Unit a = h[0], f = h[1];
        string Target(Weapon w, int vx, int vy) // from head (0,0)
        {
            Int2 t = Targeting.SelectWeaponTarget1(w, new PosVect(-vx, -vy, vx, vy), 0, a, out bool pointless);
            return t.x == -1 ? "none" : "hit";
        }
        Assert.Equal("hit", Target(new Weapon(true, 4.6f, 1, 45, 5, 0), 4, -1));  // the friendly 28 degrees further off than the enemy
        Assert.Equal("none", Target(new Weapon(true, 6, 1, 45, 12, 0), 2, 0));   // both enemies within 12 degrees of the friendly
        // From here on the units are only placed on the grid (PosVect); these checks look at terrain alone.
        void Put(Unit u, int hx, int hy, int vx, int vy) => u.PosVect = new PosVect(hx - vx, hy - vy, vx, vy);
        var from = new PosVect(-2, 0, 2, 0); // head (0,0), flying +x
        a.Weapons[0] = new Weapon(true, 4.6f, 1, 60, 3, 0);
        Put(a, 0, 0, 2, 0);
        Put(f, 4, 2, 2, 0); Put(e[0], 4, 0, -2, 0);
        Assert.True(Targeting.EnemyInRangeOfFire(a, from));   // the friendly 26.6 degrees off, the enemy straight ahead
        Int2 t = Targeting.SelectWeaponTarget(new Int2(0, 0), 0);
        Assert.Equal((1, 0), (t.x, t.y));
        Put(f, 4, 0, 2, 0); Put(h[2], 3, 3, 2, 0); Put(e[0], 3, 0, -2, 0); Put(e[1], 2, 0, -2, 0);
        t = Targeting.SelectWeaponTarget(new Int2(0, 0), 0);
        Assert.Equal((-1, -1), (t.x, t.y));                   // both enemies straight ahead, like the friendly
        Put(f, 4, 0, 2, 0); Put(h[2], 4, 1, 2, 0); Put(e[0], 3, -3, -2, 0); Put(e[1], 3, 0, -2, 0);
        Assert.True(Targeting.EnemyInRangeOfFire(a, from));   // the second enemy, behind the friendly, goes; the first stays
        Put(f, -9, -9, 2, 0); Put(h[2], -9, -9, 2, 0); Put(e[1], 4, 1, -2, 0); Put(e[0], 4, 0, -2, 0);
        e[0].unitClass = e[1].unitClass = UnitClassEnum.BERSERKER;
        Assert.False(Targeting.EnemyInRangeOfFire(a, from));  // two head-on berserkers: neither is worth a shot
        f.Weapons[0] = new Weapon(true, 4.6f, 1, 45, 3, 0);
        Put(f, 4, 2, 0, 2); Put(e[0], 4, -2, -2, 0); Put(e[1], 9, 9, 2, 0);
        Assert.True(Targeting.EnemyInRangeOfFire(f, from));   // f itself, 26.6 degrees off like the enemy, is not in the way
        // Threats to a berserker F flying +x at head (0,0): a head-on enemy only ricochets.
        f.unitClass = UnitClassEnum.BERSERKER;
        Put(f, 0, 0, 2, 0); Put(a, -9, 9, 0, 2); Put(e[0], 4, 0, -2, 0); Put(e[1], 9, 9, 2, 0);
        Assert.False(Targeting.SomethingWillKillMe(f, from));
        Put(e[1], 4, 1, -2, 0);
        Assert.False(Targeting.SomethingWillKillMe(f, from));
        Put(e[0], 0, 8, 0, -2); Put(e[1], 9, 9, 2, 0);
        Assert.False(Targeting.SomethingWillKillMe(f, new PosVect(0, 2, 0, 2))); // terrain at (0,6) between
        e[0].Weapons[0] = new Weapon(true, 3.243f, 2, 26.6f, 3, 90);
        Put(e[0], 4, 0, 0, 2);
        Assert.False(Targeting.SomethingWillKillMe(f, new PosVect(-1, 0, 2, 0))); // its left gun fires straight at F's nose
        Put(e[1], 5, 1, 2, 0);
        Assert.True(ms.IsItPossibleToShoot(new PosVect(-1, -1, 3, 1), 4, ms.Participants0, 0)); // its head (5,1) on the line, a third of a cell up each step
    }

    [Theory] // ram outcome by classes and angle; a tile past the enemy rams that enemy
    [InlineData(UnitClassEnum.BERSERKER, UnitClassEnum.BERSERKER, -2, -1, 2, true, false)]
    [InlineData(UnitClassEnum.BERSERKER, UnitClassEnum.LIGHT, -2, -1, 1, true, false)]
    [InlineData(UnitClassEnum.LIGHT, UnitClassEnum.LIGHT, -2, -1, 1, true, false)]
    [InlineData(UnitClassEnum.LIGHT, UnitClassEnum.BERSERKER, -2, -1, 1, false, true)]
    [InlineData(UnitClassEnum.LIGHT, UnitClassEnum.BERSERKER, 0, 2, 1, false, false)]
    public void RamOutcome(UnitClassEnum rammer, UnitClassEnum target, int vx, int vy, int tile, bool rammerLives, bool targetLives)
    {
        // Rammer at head (2,0) flying (2,0); the target's head at (4,1), tile 1. Classes are drawn per unit, so the target's is set after setup.
        var ms = Fight(rammer, "0 0 2 0", $"{4 - vx} {1 - vy} {vx} {vy}; 12 12 -2 0", "0 20 1 1", m => Enemy(m).unitClass = target);
        Unit u = ActiveUnit, victim = Enemy(ms);
        Assert.Equal(TileLockEnum.ENEMY_UNIT, ms.AvailablePosToShow[tile].reason);
        Same(I(1, 0), ms.AvailablePosToShow[tile].CollidedUnitIndexes);
        Assert.Equal(rammer == UnitClassEnum.BERSERKER, ms.AvailablePosToShow[tile].b);
        ms.AvailablePosToShow[tile].b = true; // a non-berserker rams only when its AI takes an enemy tile
        Engine.KeyUp(MoveKeys[tile]);
        Run(2);
        Assert.Equal((rammerLives, targetLives), (u.IsAlive, victim.IsAlive));
        if (rammerLives) Assert.Equal(new Vector2(4, 1), u.Head());
    }

    [Fact] // a move into terrain, taken when only conditional tiles are left, crashes the unit at the crash point
    public void MoveIntoTerrainCrashes()
    {
        var ms = Fight(UnitClassEnum.LIGHT, "0 0 2 0", "12 8 -2 0", "3 0 1 5");
        Unit u = ActiveUnit;
        Assert.All(ms.AvailablePosToShow, p => Assert.Equal("True CONDITIONAL", p.b + " " + p.reason));
        Assert.All(ms._PositionMarker.positionMarkers, m => Assert.Equal("conditionalColision", m.spriteRenderer.sprite.name));
        Engine.KeyUp(KeyCode.E);
        Until(() => !u.IsAlive, 3);
        var crash = new Vector2(2.5f, 1 / 6f);
        Assert.True(crash == ms.TerrainCrashPoint);
        Assert.True(crash == (Vector2)u.display.transform.position);
        Assert.Equal(1, BattleSummary.losses);
        Assert.False(u.display.spriteRenderer.enabled);
        Assert.True(crash == (Vector2)Object.FindObjectsOfType<ExplScript>().Single().transform.position);
    }
}
