using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>World-map helpers shared by the map, fuel and summary tests.</summary>
public abstract class MapFuelTest : GameTest
{
    protected static LevelButton B(int i) => WorldMap.Me.levelButtons[i];
    protected static FuelManager Fuel => WorldMap.Me.fuelManager;
    protected static int Segments => MainGUI.Me.fuelSegments.Count(s => s.enabled);
    protected static string[] Saved => File.ReadAllLines(PlayerPrefs.Path);
    /// <summary>The fog mask's alpha under level i (0 fogged, 1 cleared).</summary>
    protected static float Fog(int i)
    {
        Vector3 p = B(i).transform.position; Texture2D t = WorldMap.Me.maskTexture;
        return t.GetPixels(Mathf.RoundToInt((p.x / 40 + 0.5f) * t.width), Mathf.RoundToInt((p.y / 30 + 0.5f) * t.height), 1, 1)[0].a;
    }
    protected static void TapLevel(int i) => Tap(B(i).transform.position.x, B(i).transform.position.y);
    /// <summary>From the map (tutorial seen) into a revealed level's combat, through its popup.</summary>
    protected MechanicsScript Enter(int level = 0, string difficulty = null)
    {
        PlayerPrefs.SetInt("Tutorial", 1);
        StartMap();
        Run(1.2f);
        return Play(level, difficulty);
    }
    protected static MechanicsScript Play(int level = 0, string difficulty = null)
    {
        TapLevel(level);
        if (difficulty != null) Press(difficulty);
        Press("Play");
        Until(() => MechanicsScript.Inst != null && MechanicsScript.Inst.updateEnabled);
        return MechanicsScript.Inst;
    }
}

public class WorldMapTests : MapFuelTest
{
    // Job 1 (+ issue EnableLevel): a fresh map reveals level 1: dots pop in, then fog and sprite, then the collider; it pulses, the camera is on it
    [Fact]
    public void FreshMapRevealsFirstLevelAfterItsDots()
    {
        StartMap();
        Assert.Equal(new Vector3(-8, -3, -9), WorldMap.Me.worldCamera.transform.position);
        Run(0.4f);
        Assert.True(B(0).dots[0].activeSelf && B(0).dots[0].transform.localScale.x > 0.5f);
        Assert.True(B(0).dots[2].transform.localScale.x < 0.1f);
        Assert.Equal(0, Fog(0));
        Assert.Equal("hiddenLevel", B(0).mySprite.sprite.name);
        Run(0.45f);
        Assert.True(Fog(0) > 0.99f);
        Assert.Equal("discoveredLevel", B(0).mySprite.sprite.name);
        Assert.False(B(0).myCollider.enabled);
        TapLevel(0);
        Assert.False(MainGUI.Me.levelPopup.gameObject.activeSelf);
        Run(0.2f);
        Assert.True(B(0).myCollider.enabled);
        Run(1);
        float lo = 9, hi = 0;
        for (int f = 0; f < 20; f++) { Engine.Frame(); float s = B(0).mySprite.transform.localScale.x; lo = Math.Min(lo, s); hi = Math.Max(hi, s); }
        Assert.True(hi > 0.32f && lo < 0.31f, "pulse " + lo + ".." + hi);
        for (int i = 1; i < 3; i++)
        {
            Assert.Equal("hiddenLevel", B(i).mySprite.sprite.name);
            Assert.False(B(i).myCollider.enabled || B(i).dots.Any(d => d.activeSelf));
            Assert.Equal(0, Fog(i));
        }
    }

    // Job 1 (issue WorldMap.Save/Load): stars saved per level come back; 0 stars loads discovered, negative hidden; the next one is revealed
    [Fact]
    public void SavedStarsLoadPerLevel()
    {
        StartMap();
        B(0).stars = 2; B(1).stars = 0;
        WorldMap.Me.Save();
        Assert.Contains("0=2", Saved);
        Assert.Contains("2=-1", Saved);
        Scenes.Setup();
        StartMap();
        Assert.Equal(new[] { 2, 0, -1 }, WorldMap.Me.levelButtons.Select(b => b.stars));
        Assert.Equal(0, WorldMap.Me.currentLevelNumber);
        Assert.True(B(0).completed && B(0).myCollider.enabled && Fog(0) > 0.99f);
        Assert.Equal("completedLevel", B(0).mySprite.sprite.name);
        Assert.Equal("discoveredLevel", B(1).mySprite.sprite.name);
        Assert.Equal("hiddenLevel", B(2).mySprite.sprite.name);
        Assert.Equal(new Vector3(0, 2, -9), WorldMap.Me.worldCamera.transform.position);
        Run(1.2f);
        Assert.True(B(1).myCollider.enabled && Fog(1) > 0.99f);
        Assert.False(B(2).myCollider.enabled);
        Assert.Equal(0, Fog(2));
        // every level cleared: the last one is revealed again and the camera goes to it
        B(1).stars = 3; B(2).stars = 1;
        WorldMap.Me.Save();
        Scenes.Setup();
        StartMap();
        Run(1.2f);
        Assert.Equal(2, WorldMap.Me.currentLevelNumber);
        Assert.True(WorldMap.Me.levelButtons.All(b => b.completed && b.myCollider.enabled));
        Assert.Equal(new Vector3(8, -2, -9), WorldMap.Me.worldCamera.transform.position);
    }

    // Job 2: the popup shows an open level's name, stars, cost and briefing; difficulty buttons; close; a hidden level does not open
    [Fact]
    public void LevelPopupShowsTheLevel()
    {
        PlayerPrefs.SetInt("0", 2);
        StartMap();
        Run(1.2f);
        var pop = MainGUI.Me.levelPopup;
        TapLevel(2);
        Assert.False(pop.gameObject.activeSelf);
        TapLevel(1);
        Assert.True(pop.gameObject.activeSelf);
        Assert.Equal(("Mission 2", "4", "briefing2"), (pop.levelNameLabel.text, pop.fuelCostLabel.text, pop.levelPreviewImage.sprite.name));
        Assert.All(pop.stars, s => Assert.Equal("emptyStar", s.sprite.name));
        TapLevel(0);
        Assert.Equal(("Mission 1", "3", "briefing1"), (pop.levelNameLabel.text, pop.fuelCostLabel.text, pop.levelPreviewImage.sprite.name));
        Assert.Equal(new[] { "star", "star", "emptyStar" }, pop.stars.Select(s => s.sprite.name));
        Press("Hard");
        Assert.Equal(DifficultyEnum.HARD, LevelInfo.selectedDifficulty);
        Assert.Equal((Color.white, 0.5f), (pop.hardDiffButton.image.color, pop.normalDiffButton.image.color.r));
        Press("Normal");
        Assert.Equal(DifficultyEnum.MEDIUM, LevelInfo.selectedDifficulty);
        Assert.Equal((Color.white, 0.5f), (pop.normalDiffButton.image.color, pop.hardDiffButton.image.color.r));
        Press("Close");
        Assert.False(pop.gameObject.activeSelf);
    }

    // Job 3: Play pays once (a second tap while loading does nothing, nor does closing the popup), the bar animates, combat music fades in, the level loads beside the map, the map switches off
    [Fact]
    public void PlayPaysOnceAndLoadsTheLevel()
    {
        PlayerPrefs.SetInt("Tutorial", 1);
        StartMap();
        Run(1.2f);
        TapLevel(0);
        Press("Play");
        Press("Play");
        Press("Close"); // during the 0.4 s before the load: the level loads all the same
        Assert.Equal((7, 7), (Fuel.currentFuel, Segments));
        Assert.Equal(3, UnityEngine.Object.FindObjectsOfType<Image>().Count(i => i.sprite.name == "redFuelSegment"));
        Until(() => MechanicsScript.Inst != null && MechanicsScript.Inst.updateEnabled);
        Run(3.5f);
        Assert.Equal(7, Fuel.currentFuel);
        Assert.Equal("Level1", LevelInfo.currentLevel.levelName);
        Assert.True(AudioManager.Me.combatMusic.volume > 0.99f && AudioManager.Me.worldMusic.volume < 0.01f);
        Assert.All(WorldMap.Me.worldMapObjects, g => Assert.False(g.activeSelf));
        Assert.True(WorldMap.Me.gameObject.activeInHierarchy);
        Assert.NotSame(WorldMap.Me.worldCamera, Camera.main);
    }

    // Job 3: short of fuel, Play opens the free-fuel popup the first time and the no-fuel popup after; nothing is paid or loaded
    [Fact]
    public void ShortOfFuelShowsFreeFuelThenNoFuel()
    {
        PlayerPrefs.SetInt("Fuel", 2);
        StartMap();
        Run(1.2f);
        TapLevel(0);
        Press("Play");
        Assert.True(MainGUI.Me.freeFuelPopup.activeSelf);
        Assert.False(MainGUI.Me.fuelPopup.gameObject.activeSelf);
        Assert.Equal(1, PlayerPrefs.GetInt("FreeFuel"));
        Press("Play");
        Assert.True(MainGUI.Me.fuelPopup.gameObject.activeSelf);
        Assert.Contains("Analytics: fuelPopupOpened", Log);
        Run(1);
        Assert.Null(MechanicsScript.Inst);
        Assert.Equal((2, 2), (Fuel.currentFuel, Segments));
    }

    // Job 17: the feedback button opens the feedback address
    [Fact]
    public void FeedbackOpensTheAddress()
    {
        StartMap();
        Press("Feedback");
        Assert.Contains("OpenURL: https://example.com/feedback", Log);
    }
}
