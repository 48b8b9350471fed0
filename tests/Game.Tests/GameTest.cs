using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// Base of the tests: a fresh engine with the host's scenes and prefabs, an empty save of its own,
/// and the log kept for asserting.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected readonly List<string> Log = new List<string>();
    readonly string prefs = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid() + ".txt");

    protected GameTest()
    {
        Environment.SetEnvironmentVariable("PLAYERPREFS_PATH", prefs);
        Engine.LogHandler = Log.Add;
        UnityEngine.Random.InitState(7);
        Scenes.Setup();
    }

    public void Dispose()
    {
        File.Delete(prefs);
        Assert.Empty(Engine.Errors);
    }

    /// <summary>Loads the world map as the start does.</summary>
    protected void StartMap()
    {
        Engine.LoadScene(Scenes.WorldMapScene);
        Engine.Frame();
    }

    protected static void Run(float seconds) => Engine.Run(seconds);

    /// <summary>Runs frames until the condition holds; fails after the time given.</summary>
    protected static void Until(Func<bool> condition, float maxSeconds = 30)
    {
        for (float t = 0; !condition(); t += Time.deltaTime)
        {
            Assert.True(t < maxSeconds, "condition not met in time");
            Engine.Frame();
        }
    }

    protected static void Tap(float x, float y)
    {
        Engine.Tap(new Vector2(x, y));
        Engine.Frame();
        Engine.Frame();
    }

    protected static void Press(string button) => Assert.True(Program.Press(button), "no active button " + button);

    /// <summary>
    /// From the map into the level's combat, the tutorial already seen, until the human is asked
    /// for a move (state 2).
    /// </summary>
    protected MechanicsScript EnterCombat(int level = 0)
    {
        PlayerPrefs.SetInt("Tutorial", 1);
        StartMap();
        LevelButton button = WorldMap.Me.levelButtons[level];
        button.stars = 0;
        button.myCollider.enabled = true;
        Tap(button.transform.position.x, button.transform.position.y);
        Press("Play");
        Until(() => MechanicsScript.Inst != null && MechanicsScript.Inst.updateEnabled);
        return MechanicsScript.Inst;
    }

    /// <summary>Runs until the active unit is the human's and waits for input.</summary>
    protected static void UntilHumanInput(float maxSeconds = 60)
    {
        var ms = MechanicsScript.Inst;
        Until(() => ms.GameState0.ReadFIGHTSCENESTATE() == 2 && ms.Participants0.Players[ms.ActivePlayerNumber].IsHuman
            && !ms.GameState0.GameLockedDueToMovement, maxSeconds);
    }

    protected static readonly KeyCode[] MoveKeys = { KeyCode.Q, KeyCode.W, KeyCode.E, KeyCode.A, KeyCode.S, KeyCode.D, KeyCode.Z, KeyCode.X, KeyCode.C };

    /// <summary>The open move nearest the nearest living enemy.</summary>
    protected static int ChaseMove()
    {
        var ms = MechanicsScript.Inst;
        Vector2 head = ActiveUnit.Head();
        var enemies = ms.Participants0.Players.Where(p => !p.IsHuman).SelectMany(p => p.Units).Where(u => u.Exists && u.IsAlive);
        Vector2 target = enemies.OrderBy(u => Vector2.Distance(u.Head(), head)).First().Head();
        return Enumerable.Range(0, 9).Where(i => ms.AvailablePosToShow[i].b)
            .OrderBy(i => Vector2.Distance(new Vector2(ms.AvailablePosToShow[i].x, ms.AvailablePosToShow[i].y), target)).First();
    }

    static int[][] P(string s) => s.Split(';').Select(u => u.Trim().Split(' ').Select(int.Parse).ToArray()).ToArray();

    /// <summary>Level1 with these spawns (x y Vx Vy; ...), terrain boxes (x y w h; ...) and one unit class.</summary>
    protected static void Spec(UnitClassEnum c, string mine, string theirs, string terrain = "0 20 1 1")
    {
        var s = Scenes.Specs[0];
        s.Spawns = new[] { P(mine), P(theirs) };
        s.Terrain = P(terrain);
        s.Classes = new List<UnitClassEnum> { c };
    }

    /// <summary>Level1 with these players' spawns, terrain boxes and one unit class.</summary>
    protected static void Spec(UnitClassEnum c, int[][] terrain, params int[][][] spawns) =>
        Scenes.Specs[0] = new Scenes.LevelSpec { MaxTurns = 8, Terrain = terrain ?? new int[0][], Spawns = spawns, Classes = new List<UnitClassEnum> { c } };

    protected static Unit ActiveUnit => MechanicsScript.Inst.Participants0.Players[MechanicsScript.Inst.ActivePlayerNumber].Units[MechanicsScript.Inst.ActiveUnitNumber];
}
