/*
 * Plays combat through the game's scenes and checks unit setup from spawns, the 3x3 move markers
 * and why each is blocked, the bezier flight, shots and kills, ramming, and inspecting another
 * unit. Each test describes its level with Spec or Scenes.Specs, then enters combat, mostly
 * through Fight, which also waits until the human is asked for a move. Marker sprites are read
 * only after ZoomIn, since before it the markers are inactive.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class CombatTests : GameTest
{
    /// <summary>Into combat, the map switched off, the human asked for a move.</summary>
    MechanicsScript Fight()
    {
        var ms = EnterCombat();
        UntilHumanInput();
        Run(0.5f);
        return ms;
    }

    /// <summary>
    /// Taps the magnifier where it stands in the world and fails unless it was shown and, 1.5 s
    /// later, the main camera is at size 5.
    /// </summary>
    static void ZoomIn()
    {
        var m = MechanicsScript.Inst._PositionMarker.magnifier;
        Assert.True(m.activeSelf);
        Tap(m.transform.position.x, m.transform.position.y);
        Run(1.5f);
        Assert.Equal(5, Camera.main.orthographicSize);
    }

    /// <summary>
    /// Names a marker's sprite, or "-" when the marker is inactive or its renderer is off; in
    /// HumanChoosesAnOpenTile the middle marker gives "-".
    /// </summary>
    static string Sprite(InputButton m) => m.gameObject.activeSelf && m.spriteRenderer.enabled ? m.spriteRenderer.sprite.name : "-";
    static Vector2 V(float x, float y) => new Vector2(x, y);
    static Vector2 At(Component c) => c.transform.position;

    [Fact] // 5: first combat ever: the chosen LevelInfo, units from its spawns, avatars, markers, camera; play waits for the tutorial
    public void FirstCombatSetsUpAndWaitsForTheTutorial()
    {
        Scenes.Specs[0].Classes = new List<UnitClassEnum> { UnitClassEnum.HEAVY };
        StartMap();
        var b = WorldMap.Me.levelButtons[0];
        b.myCollider.enabled = true;
        Tap(b.transform.position.x, b.transform.position.y);
        Press("Hard");
        Press("Play");
        Run(2);
        var ms = MechanicsScript.Inst;
        Assert.Same(ms.levelInfos.Single(l => l.difficulty == DifficultyEnum.HARD), LevelInfo.currentLevel);
        var players = ms.Participants0.Players;
        Assert.Equal(new[] { true, false }, players.Select(p => p.IsHuman));
        Assert.Equal(new[] { V(-6, -2), V(-6, 2), V(6, 2), V(6, -2), V(8, 0) }, players.SelectMany(p => p.Units).Select(u => u.Head()));
        foreach (var u in players.SelectMany(p => p.Units))
        {
            Assert.Equal(UnitClassEnum.HEAVY, u.unitClass);
            Assert.Equal(2, u.Weapons.Count(w => w.Available));
            Assert.Equal(u.Head(), At(u.display));
            Assert.Equal(u.owner.color + "HEAVY", u.display.spriteRenderer.sprite.name);
            Assert.True(u.display.spriteRenderer.enabled);
        }
        Assert.Same(players[0].Units[0], MechanicsScript.currentUnit);
        var cone = ms.targetingCones[0]; // attached to the first unit's right gun
        // UpdateCone must keep the cone turned as it was attached: its local up axis may move by
        // less than 0.001.
        Quaternion attached = cone.transform.localRotation;
        cone.UpdateCone();
        Assert.True(Vector3.Distance(attached * Vector3.up, cone.transform.localRotation * Vector3.up) < 0.001f);
        // Nine markers, the 3x3 grid of tiles laid out in the later marker tests.
        Assert.Equal(9, ms._PositionMarker.positionMarkers.Count);
        Assert.Equal(7, ms.myCamera.orthographicSize);
        Assert.Same(ms.myCamera, Camera.main);
        var tutorial = BattleSummary.Me.tutorial;
        // Each of three tutorial pages stays up for a second with FIGHTSCENESTATE at 0, and a tap
        // at (0,0) turns it; after the third the tutorial is closed.
        for (int page = 0; page < 3; page++)
        {
            Assert.True(tutorial.gameObject.activeInHierarchy);
            Assert.True(tutorial.pages[page].activeSelf);
            Run(1);
            Assert.Equal(0, ms.GameState0.ReadFIGHTSCENESTATE());
            Tap(0, 0);
        }
        Assert.False(tutorial.gameObject.activeSelf);
        UntilHumanInput(5);
        Run(0.5f);
        Assert.True(ms._PositionMarker.magnifier.activeInHierarchy);
        // The magnifier sits at (-4,-2), two to the right of the first unit's head (-6,-2).
        Assert.Equal(V(-4, -2), At(ms._PositionMarker.magnifier.transform));
        Assert.Equal(1, PlayerPrefs.GetInt("Tutorial"));
        var avatars = players.SelectMany(p => p.Units).Select(u => u.display.gameObject).ToList();
        ms._PlanesSpriteManager.RemoveAll();
        Engine.Frame();
        Assert.All(avatars, g => Assert.True(g == null));
    }

    [Fact] // 5: a level whose middle team has no spawn points: the team after it still takes its own
    public void AnEmptyTeamLeavesTheNextItsSpawns()
    {
        Spec(UnitClassEnum.LIGHT, null, new[] { new[] { -8, -2, 2, 0 } }, new int[0][], new[] { new[] { 8, 2, -2, 0 } });
        var ms = EnterCombat();
        // A head is its spawn moved by the spawn's direction: (-8,-2) with (2,0) gives (-6,-2),
        // and (8,2) with (-2,0) gives (6,2), so the third team kept its own spawn.
        Assert.Equal(new[] { V(-6, -2), V(6, 2) }, ms.Participants0.Players.Select(p => p.Units.Single().Head()));
    }

    [Theory] // 6: markers show why each tile is open or blocked; blocked choices are ignored, an open one is taken
    [InlineData("tap", 4)]
    [InlineData("key", 7)]
    [InlineData("button", 1)]
    public void HumanChoosesAnOpenTile(string kind, int open)
    {
        Spec(UnitClassEnum.HEAVY, "-1 0 1 0; 2 -3 0 2", "4 0 -2 0; -2 3 0 -2", "2 1 1 1");
        var ms = Fight();
        var markers = ms._PositionMarker.positionMarkers;
        Assert.All(markers, m => Assert.False(m.gameObject.activeSelf));
        ZoomIn();
        // Sprites of the nine markers in the row order of the next line; the grid centres on
        // (1,0), one step of (1,0) ahead of the head (0,0), and that middle marker shows "-".
        Assert.Equal("angle harmsWay collision - harmsWay collision angle opportunity collision", string.Join(" ", markers.Select(Sprite)));
        Assert.Equal(new[] { V(0, 1), V(1, 1), V(2, 1), V(0, 0), V(1, 0), V(2, 0), V(0, -1), V(1, -1), V(2, -1) }, markers.Select(At));
        var lines = ms._PositionMarker.LineOwner.GetComponent<LineOwnerScript>();
        Assert.True(lines.lineFromOldToCar.lRend.enabled && lines.lineFromCarToCenter.lRend.enabled);
        // The first line starts at the spawn (-1,0); the second ends at the grid's centre (1,0).
        Assert.Equal(new Vector3(-1, 0, 0), lines.lineFromOldToCar.lRend.GetPosition(0));
        Assert.Equal(new Vector3(1, 0, 0), lines.lineFromCarToCenter.end);
        Unit u = ActiveUnit;
        // Taps try only indices 0, 2 and 6; keys and arrow buttons also 3, 5 and 8. Each must
        // leave FIGHTSCENESTATE at 2 and the unit at (0,0).
        foreach (int blocked in kind == "tap" ? new[] { 0, 2, 6 } : new[] { 0, 2, 3, 5, 6, 8 })
        {
            Choose(kind, blocked);
            Run(0.3f);
            Assert.Equal(2, ms.GameState0.ReadFIGHTSCENESTATE());
            Assert.Equal(V(0, 0), u.Head());
        }
        Choose(kind, open);
        Until(() => u.Head() == new Vector2(markers[open].transform.position.x, markers[open].transform.position.y), 1);
        Assert.NotEqual(2, ms.GameState0.ReadFIGHTSCENESTATE());
    }

    [Fact] // 6: markers drawn for another of the human's units take no taps; hidden markers stay hidden through a camera move and a late second pass
    public void MarkersAnswerOnlyTheCurrentUnitAndStayHidden()
    {
        Spec(UnitClassEnum.HEAVY, "-1 0 1 0; 2 -3 0 2", "4 0 -2 0; -2 3 0 -2", "2 1 1 1");
        var ms = Fight();
        ZoomIn();
        var markers = ms._PositionMarker.positionMarkers;
        // Markers drawn for the human's second unit, which is not the current one: some show the
        // normal sprite, yet none has its collider on.
        ms._PositionMarker.ShowMarkers(ms.Participants0.Players[0].Units[1]);
        Run(1);
        Assert.Contains(markers, m => Sprite(m) == "normal");
        Assert.All(markers, m => Assert.False(m.myCollider.enabled));
        ms.UpdateMarkers();
        // A camera move and another 1.5 s after HideMarkers must not bring any marker back, even
        // with UpdateMarkers called just before.
        ms._PositionMarker.HideMarkers();
        Camera.main.transform.position += new Vector3(0.5f, 0, 0);
        Run(1.5f);
        Assert.All(markers, m => Assert.False(m.gameObject.activeSelf));
    }

    /// <summary>
    /// Picks tile i: "tap" taps marker i, "button" presses Arrow followed by i, and any other kind
    /// raises the i-th move key and checks that the input manager read index i before one more
    /// frame.
    /// </summary>
    static void Choose(string kind, int i)
    {
        var ms = MechanicsScript.Inst;
        if (kind == "tap") Tap(ms._PositionMarker.positionMarkers[i].transform.position.x, ms._PositionMarker.positionMarkers[i].transform.position.y);
        else if (kind == "button") Press("Arrow" + i);
        else
        {
            Engine.KeyUp(MoveKeys[i]);
            Engine.Frame();
            Assert.Equal(i, ms._InputManager.PlayerInputIndex);
            Engine.Frame();
        }
    }

    [Fact] // 7: the unit flies a bezier to its new cell; lines redrawn with the old one kept; trail and dust
    public void MoveFliesABezierAndRedrawsLines()
    {
        Spec(UnitClassEnum.LIGHT, "-8 -2 2 0", "8 8 -2 0");
        var ms = Fight();
        Unit u = ActiveUnit;
        var sky = ms._LinesInTheSkyPainter;
        // The line drawn before the move is kept, to check later that it still exists with its old
        // start.
        GameObject first = sky.UnitMovementLines[0, 0];
        Engine.KeyUp(KeyCode.E);
        // Waits for mid-flight, progress between 0.3 and 0.9, so path, dust and trail are checked
        // while flying.
        Until(() => u.display.walker.progress > 0.3f && u.display.walker.progress < 0.9f, 1);
        var path = u.display.walker.spline;
        // The bezier runs from the head (-6,-2) to the new cell (-3,-1).
        Assert.Equal(new Vector3(-6, -2, 0), path.GetControlPoint(0));
        Assert.Equal(new Vector3(-3, -1, 0), path.GetControlPoint(3));
        Assert.Equal(path.GetPoint(u.display.walker.progress), u.display.transform.position);
        Assert.True(u.display.walker.dust.emission.rate > 0);
        Assert.True(u.display.trail.time > 0);
        Until(() => !ms.GameState0.GameLockedDueToMovement, 2);
        Assert.Equal(new Vector3(-3, -1, 0), u.display.transform.position);
        // Once movement unlocks, the avatar rests on the new cell and the dust emission is back to
        // 0.
        Assert.Equal(0, u.display.walker.dust.emission.rate);
        Assert.True(first != null);
        // The old line still starts at the spawn (-8,-2), while the line now in slot [0,0] runs
        // from the old head to the new one.
        Assert.Equal(new Vector3(-8, -2, 0), first.GetComponent<LineRenderer>().GetPosition(0));
        var now = sky.UnitMovementLines[0, 0].GetComponent<LineRenderer>();
        Assert.Equal(new Vector3(-6, -2, 0), now.GetPosition(0));
        Assert.Equal(new Vector3(-3, -1, 0), now.GetPosition(1));
    }

    [Fact] // 8: weapons fire once per turn before and after the move; targets explode and are tallied as kills or losses
    public void ShotsBeforeAndAfterTheMoveKillAndAreTallied()
    {
        // H1 kills E1 before moving and, its gun spent, spares E3 after; H2 kills E2 after moving; E3 then kills H1.
        Spec(UnitClassEnum.LIGHT, "0 0 2 0; -2 6 2 0", "7 0 -2 0; 6 4 0 2; 10 0 -2 0");
        var ms = Fight();
        var h = ms.Participants0.Players[0].Units;
        var e = ms.Participants0.Players[1].Units;
        Assert.Same(h[0], ActiveUnit);
        // Fight already lets H1's opening shot land: E1 is dead and hidden, the gun's particles
        // play and one kill is counted.
        Assert.False(e[0].IsAlive);
        Assert.False(e[0].display.spriteRenderer.enabled || e[0].display.myCollider.enabled);
        Assert.True(h[0].display.weaponObjects[0].PS.isPlaying);
        Assert.Equal(1, BattleSummary.kills);
        Engine.KeyUp(KeyCode.S);
        Run(0.5f);
        UntilHumanInput();
        Assert.Same(h[1], ActiveUnit);
        Assert.True(e[2].IsAlive);
        Engine.KeyUp(KeyCode.S);
        Until(() => BattleSummary.losses == 1, 10);
        Run(0.1f);
        Assert.False(e[1].IsAlive || h[0].IsAlive);
        Assert.True(e[2].IsAlive && h[1].IsAlive);
        Assert.Equal(2, BattleSummary.kills);
        Assert.Equal(new[] { V(5, 0), V(6, 6), V(4, 0) }, Object.FindObjectsOfType<ExplScript>().Select(At));
    }

    [Fact] // 9: a berserker rams the enemy on its tile: the enemy dies, the rammer ends on its cell
    public void BerserkerRamsAnEnemy()
    {
        // The enemy's head is (6,2) moved by (-2,-1), that is (4,1); the berserker's is (2,0), so
        // its grid centres on (4,0) and the top middle marker, index 1, is the enemy's tile.
        Spec(UnitClassEnum.BERSERKER, "0 0 2 0", "6 2 -2 -1; 12 12 -2 0");
        var ms = Fight();
        ZoomIn();
        Assert.Equal("opportunity", Sprite(ms._PositionMarker.positionMarkers[1]));
        Unit u = ActiveUnit, victim = ms.Participants0.Players[1].Units[0];
        Tap(4, 1);
        Until(() => !victim.IsAlive, 3);
        Run(0.2f);
        // The rammer survives, and its head and avatar both end on the victim's cell (4,1) with no
        // loss counted.
        Assert.True(u.IsAlive);
        Assert.Equal(V(4, 1), u.Head());
        Assert.Equal(new Vector3(4, 1, 0), u.display.transform.position);
        Assert.False(victim.display.spriteRenderer.enabled);
        Assert.Equal(1, BattleSummary.kills);
        Assert.Equal(0, BattleSummary.losses);
    }

    [Fact] // 15: tapping another unit shows its moves and weapon cones; on release the current unit's markers come back
    public void TappingAnotherUnitShowsItsMoves()
    {
        Spec(UnitClassEnum.LIGHT, "-2 0 2 0", "8 2 -2 0");
        var ms = Fight();
        ZoomIn();
        var mine = ms._PositionMarker.positionMarkers;
        Unit enemy = ms.Participants0.Players[1].Units[0];
        var simple = enemy.display.simpleMarker;
        // The enemy's head is (8,2) moved by (-2,0), that is (6,2), where this tap lands.
        Tap(6, 2);
        // The tap at once takes the colliders off the current unit's markers.
        Assert.All(mine, m => Assert.False(m.myCollider.enabled));
        Run(0.8f);
        // The enemy's grid centres on (4,2), one step of (-2,0) ahead of its head.
        Assert.Equal(new[] { V(3, 3), V(4, 3), V(5, 3), V(3, 2), V(4, 2), V(5, 2), V(3, 1), V(4, 1), V(5, 1) }, simple.positionMarkers.Select(At));
        Assert.All(simple.positionMarkers, m => Assert.True(m.gameObject.activeSelf && m.spriteRenderer.enabled));
        Assert.Equal("normal", simple.positionMarkers[4].spriteRenderer.sprite.name);
        var cone = enemy.display.cones[0];
        Assert.True(cone.gameObject.activeSelf);
        Assert.Same(enemy.display.transform, cone.transform.parent);
        // A second later the cone is hidden and the current unit's markers are back: the middle
        // one at (2,0), one step of (2,0) ahead of its head (0,0), at z -10, and FIGHTSCENESTATE
        // is 2 again.
        Run(1);
        Assert.False(cone.gameObject.activeSelf);
        Assert.True(mine[4].gameObject.activeSelf && mine[4].myCollider.enabled);
        Assert.Equal(new Vector3(2, 0, -10), mine[4].transform.position);
        Assert.Equal(2, ms.GameState0.ReadFIGHTSCENESTATE());
    }
}
