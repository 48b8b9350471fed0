using System.Linq;
using UnityEngine;
using Xunit;
using static TurnAndAiTests;

public class CameraSoundComponentTests : GameTest
{
    static Transform Cam => MechanicsScript.Inst.myCamera.transform;
    static float Size => MechanicsScript.Inst.myCamera.orthographicSize;
    static void Near(Vector3 expected, Vector3 actual, float d = 0.01f) => Assert.True(Vector3.Distance(expected, actual) < d, $"{expected} != {actual}");

    // Job 14: the camera turns to the target of a shot, then recentres on each turn's active unit
    [Fact]
    public void CameraFollowsShotsAndTurns()
    {
        Spec(UnitClassEnum.LIGHT, null, U(new[] { 0, 0, 2, 0 }), U(new[] { 7, 0, -2, 0 }, new[] { 8, -8, -2, 0 }));
        EnterCombat(); // the human shoots the unit at (5,0) at once
        Run(1);
        Near(new Vector3(5, 0, -15), Cam.position);
        UntilHumanInput();
        Key(KeyCode.S);
        Until(() => MechanicsScript.Inst.ActivePlayerNumber == 1 && MechanicsScript.Inst.GameState0.GameLockedDueToMovement);
        Near(new Vector3(5, -6, -15), Cam.position); // the AI unit heading for (4,-8) is 3 inside the view
        UntilHumanInput();
        Near(new Vector3(5, -2, -15), Cam.position);
        Assert.Equal(7, Size);
    }

    // Job 14: zoom on close units at the start; one-finger pan and pinch in combat, kept in the map
    [Fact]
    public void CombatCameraZoomsPansAndPinches()
    {
        Spec(UnitClassEnum.LIGHT, null, U(new[] { -3, 0, 2, 0 }), U(new[] { 3, 1, -2, 0 }));
        EnterCombat();
        UntilHumanInput();
        Until(() => Camera.main == MechanicsScript.Inst.myCamera); // the world map is switched off
        Assert.Equal(6, Size);
        Near(new Vector3(0, 0.5f, -15), Cam.position); // centred between the units at (-1,0) and (1,1)
        Program.Command("drag 100 0");
        Near(new Vector3(-100 * 0.003f * 720 / 500 * 6, 0.5f, -15), Cam.position);
        Program.Command("drag 2000 -2000");
        Near(new Vector3(6 * 1280f / 720 - 20, 15 - 6, -15), Cam.position); // the map's corner
        Program.Command("pinch 100");
        Assert.Equal(4, Size);
        Program.Command("pinch -150");
        Assert.Equal(7, Size);
        Near(new Vector3(7 * 1280f / 720 - 20, 15 - 7, -15), Cam.position);
        Assert.Equal(27 * 0.5f * 720 / 1280, LevelBorders.RespectBordersSize(12), 3); // too wide and too tall: the width's size, the smaller
    }

    // Job 14: pan and pinch on the world map (TouchCamera), kept in the map
    [Fact]
    public void WorldMapCameraPansAndPinches()
    {
        StartMap();
        var cam = WorldMap.Me.worldCamera;
        Near(new Vector3(-8, -3, -9), cam.transform.position);
        Program.Command("drag 72 0");
        Near(new Vector3(-9, -3, -9), cam.transform.position); // the map follows the finger
        Program.Command("pinch 100");
        Assert.Equal(3.7f, cam.orthographicSize, 3);
        Program.Command("pinch -100");
        Assert.Equal(5.2f, cam.orthographicSize, 3);
        Program.Command("drag -5000 5000");
        Near(new Vector3(20 - 5.2f * 1280 / 720, 5.2f - 15, -9), cam.transform.position);
    }

    // Job 16: a sound per event, a random extra, explosion muffling, combat and world music crossfade
    [Fact]
    public void SoundsFollowTheFight()
    {
        Spec(UnitClassEnum.LIGHT, null, U(new[] { 0, 0, 2, 0 }), U(new[] { 10, 0, -2, 0 }));
        EnterCombat();
        var a = AudioManager.Me;
        a.randomSoundRate = 100;
        Assert.Equal((1, 1), (a.uiLevel.timesPlayed, a.uiPlay.timesPlayed));
        UntilHumanInput();
        Key(KeyCode.D); // flies into range and shoots after the move
        Until(() => a.explosion.timesPlayed == 1);
        Assert.Equal((1, 1, 0), (a.movement.timesPlayed, a.shoot.timesPlayed, a.ram.timesPlayed));
        Assert.Equal(1, a.randomSounds.Sum(s => s.timesPlayed));
        Assert.True(a.mixer.GetFloat("ExploCut", out float cut) && cut == 500);
        Run(1.6f);
        Assert.True(a.mixer.GetFloat("ExploCut", out cut) && cut == 5000);
        Until(() => BattleSummary.Me.summaryWindow.activeSelf);
        Run(3);
        Assert.Equal((1f, 0f), (a.combatMusic.volume, a.worldMusic.volume), new Tol());
        Press("ReturnToMap");
        Run(4);
        Assert.Equal((0f, 1f), (a.combatMusic.volume, a.worldMusic.volume), new Tol());
        Assert.Equal(1, a.explosion.timesPlayed);
    }

    class Tol : System.Collections.Generic.IEqualityComparer<(float, float)>
    {
        public bool Equals((float, float) x, (float, float) y) => Mathf.Abs(x.Item1 - y.Item1) < 0.02f && Mathf.Abs(x.Item2 - y.Item2) < 0.02f;
        public int GetHashCode((float, float) o) => 0;
    }

    static GameObject Obj(string name, Vector3 p) { var g = new GameObject(name); g.transform.position = p; return g; }

    // Job 18: the DOTween example Basics moves both cubes by (-2,2,0) and back, forever
    [Fact]
    public void BasicsMovesTheCubesBackAndForth()
    {
        var a = Obj("CubeA", new Vector3(1, 1, 0));
        var b = Obj("CubeB", new Vector3(-3, 0, 0));
        var basics = Obj("Basics", Vector3.zero).AddComponent<Basics>();
        basics.cubeA = a.transform; basics.cubeB = b.transform;
        Run(1);
        Near(new Vector3(-1, 3, 0), a.transform.position, 0.05f);
        Near(new Vector3(-5, 2, 0), b.transform.position, 0.05f);
        Run(1);
        Near(new Vector3(1, 1, 0), a.transform.position, 0.2f);
        Run(1);
        Near(new Vector3(-5, 2, 0), b.transform.position, 0.05f);
    }

    // Job 18: the DOTween example Sequences: up and rotate, then squash, while moving 4 right; yoyo back
    [Fact]
    public void SequencesAnimatesTheTarget()
    {
        var t = Obj("Target", new Vector3(0, 0, 0)).transform;
        Obj("Sequences", Vector3.zero).AddComponent<Sequences>().target = t;
        Run(1);
        Assert.Equal(2, t.position.y, 1);
        Assert.Equal(135, t.eulerAngles.y, 0);
        Assert.Equal(1, t.localScale.y, 2);
        Run(1);
        Assert.Equal(0.2f, t.localScale.y, 1);
        Assert.Equal(4, t.position.x, 1);
        Run(2);
        Near(Vector3.zero, t.position, 0.2f);
        Assert.Equal(1, t.localScale.y, 1);
    }

    static BezierSpline Spline(Vector3 at)
    {
        var s = Obj("Spline", at).AddComponent<BezierSpline>();
        s.points = new[] { new Vector3(0, 0, 0), new Vector3(1, 2, 0), new Vector3(3, 2, 0), new Vector3(4, 0, 0) };
        return s;
    }

    // Job 18: BezierCurve gives world points and directions through its transform
    [Fact]
    public void BezierCurveGivesPointsAndDirections()
    {
        var c = Spline(new Vector3(10, 0, 0));
        c.transform.rotation = Quaternion.Euler(0, 0, 90);
        Near(new Vector3(10, 0, 0), c.GetPoint(0));
        Near(new Vector3(8.5f, 2, 0), c.GetPoint(0.5f));
        Near(new Vector3(10, 4, 0), c.GetPoint(2)); // t is clamped
        Near(new Vector3(0, 1, 0), c.GetDirection(0.5f));
        Near(new Vector3(-6, 3, 0).normalized, c.GetDirection(0));
        c.Reset();
        Near(new Vector3(10, 2.5f, 0), c.GetPoint(0.5f));
    }

    // Job 18: SplineDecorator lays frequency x items copies along the spline, facing forward
    [Fact]
    public void SplineDecoratorLaysItemsAlongTheSpline()
    {
        var s = Spline(Vector3.zero);
        var go = new GameObject("Decorator");
        go.SetActive(false);
        var d = go.AddComponent<SplineDecorator>();
        d.spline = s; d.frequency = 3; d.lookForward = true;
        d.items = new[] { Obj("Item", new Vector3(50, 50, 0)).transform };
        go.SetActive(true);
        Engine.Frame();
        var items = Enumerable.Range(0, go.transform.childCount).Select(go.transform.GetChild).ToList();
        Assert.Equal(3, items.Count);
        Near(new Vector3(0, 0, 0), items[0].position);
        Near(new Vector3(2, 1.5f, 0), items[1].position);
        Near(new Vector3(4, 0, 0), items[2].position);
        Near(new Vector3(1, 0, 0), items[1].forward);
        Near(new Vector3(1, -2, 0).normalized, items[2].forward);
    }
}
