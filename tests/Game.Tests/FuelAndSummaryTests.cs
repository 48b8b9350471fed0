using System;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using Xunit;

public class FuelAndSummaryTests : MapFuelTest
{
    static string Wait => MainGUI.Me.fuelPopup.fuelWaitLabel.text;
    static void Paused(int fuel, double secondsAgo, int seconds)
    {
        PlayerPrefs.SetInt("Fuel", fuel);
        PlayerPrefs.SetString("TimePaused", DateTime.Now.AddSeconds(-secondsAgo).ToBinary().ToString());
        PlayerPrefs.SetInt("Seconds", seconds);
    }

    // Job 4: when the saved countdown runs out a point comes, the next one is 7 minutes away, shown as WAIT m:s
    [Fact]
    public void FuelRegeneratesOnePointPer7Minutes()
    {
        Paused(5, 0, 1);
        StartMap();
        Assert.Equal((5, 5), (Fuel.currentFuel, Segments));
        Assert.Matches("^WAIT: 0:[01]$", Wait);
        Thread.Sleep(1100);
        Run(1.05f);
        Assert.Equal((6, 6), (Fuel.currentFuel, Segments));
        Assert.Matches("^WAIT: 6:5[89]$", Wait);
    }

    // Job 4: a pause saves fuel and countdown; on resume the time away is caught up
    [Fact]
    public void PauseSavesAndResumeCatchesUp()
    {
        PlayerPrefs.SetInt("Fuel", 5);
        StartMap();
        Engine.Pause(true);
        Assert.Contains("Fuel=5", Saved);
        Assert.InRange(PlayerPrefs.GetInt("Seconds"), 418, 420);
        Paused(5, 15 * 60, 100);
        Engine.Pause(false);
        Assert.Equal((7, 7), (Fuel.currentFuel, Segments));
        Run(1.05f);
        Assert.Matches("^WAIT: 0:(39|40)$", Wait);
    }

    // Job 4 rule: catch-up at start: the saved countdown, then one point per 7 minutes, the rest carried over, capped at max
    [Theory]
    [InlineData(5, 30, 60, 5, "^WAIT: 0:(29|30)$")]
    [InlineData(5, 10, 5, 6, "^WAIT: 6:5[45]$")]
    [InlineData(5, 1000, 60, 8, "^WAIT: 5:(19|20)$")]
    [InlineData(9, 61, 60, 10, "^$")]
    [InlineData(8, 36000, 60, 10, "^$")]
    public void FuelCatchesUpAtStart(int fuel, double ago, int seconds, int expected, string wait)
    {
        Paused(fuel, ago, seconds);
        StartMap();
        Assert.Equal((expected, expected), (Fuel.currentFuel, Segments));
        Assert.Matches(wait, Wait);
        if (expected < 10) return;
        Fuel.PayFuel(3);
        Run(1.05f);
        Assert.Matches("^WAIT: 6:5[89]$", Wait);
    }

    // Job 4: no-fuel popup: cancel, buy more, an unready video does nothing, a skipped one gives nothing, a finished one 5, refill fills
    [Fact]
    public void NoFuelPopupButtons()
    {
        PlayerPrefs.SetInt("Fuel", 1);
        PlayerPrefs.SetInt("FreeFuel", 1);
        StartMap();
        Run(1.2f);
        TapLevel(0);
        var pop = MainGUI.Me.fuelPopup.gameObject;
        Press("Play");
        Press("Cancel");
        Assert.False(pop.activeSelf);
        Press("Play");
        Press("BuyMore");
        Press("WatchVideo");
        Assert.True(pop.activeSelf);
        Assert.Equal(1, Fuel.currentFuel);
        Advertisement.ReadyForTest(ShowResult.Skipped);
        Press("WatchVideo");
        Assert.False(pop.activeSelf);
        Assert.Equal(1, Fuel.currentFuel);
        Assert.Contains("Analytics: adFailed", Log);
        Press("Play");
        Advertisement.ReadyForTest(ShowResult.Finished);
        Press("WatchVideo");
        Assert.False(pop.activeSelf);
        Assert.Equal((6, 6), (Fuel.currentFuel, Segments));
        Assert.Contains("Analytics: adWatched", Log);
        Fuel.PayFuel(5);
        Press("Play");
        Press("Refill");
        Assert.False(pop.activeSelf);
        Assert.Equal((10, 10), (Fuel.currentFuel, Segments));
    }

    // Job 4: debug buttons: RandomFuel changes fuel by Range(-6, 6) kept within 0..max; MaxFuel fills
    [Fact]
    public void DebugFuelButtons()
    {
        PlayerPrefs.SetInt("Fuel", 5);
        StartMap();
        for (int seed = 0; seed < 12; seed++)
        {
            UnityEngine.Random.InitState(seed);
            int expected = Mathf.Clamp(Fuel.currentFuel + UnityEngine.Random.Range(-6, 6), 0, 10);
            UnityEngine.Random.InitState(seed);
            Press("RandomFuel");
            Assert.Equal((expected, expected), (Fuel.currentFuel, Segments));
        }
        Fuel.PayFuel(4);
        Press("MaxFuel");
        Assert.Equal((10, 10), (Fuel.currentFuel, Segments));
    }

    // Job 4 (issue UpdateFuelGUI): a lost segment falls away in red and fades; a gained one comes back green, rising into its slot
    [Fact]
    public void FuelBarSegmentGoesAndComesBack()
    {
        StartMap();
        var seg = MainGUI.Me.fuelSegments;
        Vector3 slot = seg[9].rectTransform.localPosition;
        Fuel.PayFuel(2);
        Assert.False(seg[8].enabled || seg[9].enabled);
        Assert.Equal(("-2", Color.red), (MainGUI.Me.fuelFloatingLabel.text, MainGUI.Me.fuelFloatingLabel.color));
        var red = UnityEngine.Object.FindObjectsOfType<Image>().Where(i => i.sprite.name == "redFuelSegment").ToList();
        Assert.Equal(2, red.Count);
        Run(1.5f);
        Assert.All(red, r => Assert.True(r.color.a < 0.01f && r.rectTransform.localPosition.y < -19));
        Fuel.GainFuel(2);
        Assert.Equal(10, Segments);
        Assert.True(seg[9].color.a < 0.5f && seg[9].rectTransform.localPosition.y < slot.y - 10);
        Run(1.5f);
        Assert.Equal(("greenFuelSegment", 1f), (seg[9].sprite.name, seg[9].color.a));
        Assert.True(Vector3.Distance(slot, seg[9].rectTransform.localPosition) < 0.01f);
        Fuel.PayFuel(1);
        Assert.Equal(9, Segments);
    }

    // Job 13: a first win: labels, stars (MEDIUM: 2) pop in; ReturnToMap saves, unloads the level, plays world music, unlocks and reveals the next level
    [Fact]
    public void WinThenReturnToMapRevealsNextLevel()
    {
        Enter();
        Press("ForceWin");
        var bs = BattleSummary.Me;
        Assert.True(bs.summaryWindow.activeSelf);
        Assert.Equal(("LEVEL1", "LOSSES: 0\nTURNS: 1"), (bs.levelNameLabel.text, bs.summaryLabel.text));
        Assert.True(bs.stars[2].rectTransform.localScale.x < 0.5f);
        Run(0.6f);
        Assert.Equal(new[] { "fullStar", "fullStar", "emptyStar" }, bs.stars.Select(s => s.sprite.name));
        Assert.All(bs.stars, s => Assert.True(s.enabled && Mathf.Abs(s.rectTransform.localScale.x - 1) < 0.01f));
        Assert.True(bs.retryButton.interactable);
        Press("ReturnToMap");
        Assert.Contains("0=2", Saved);
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<MechanicsScript>());
        Assert.Null(GameObject.Find("BattleSummary"));
        Assert.Null(GameObject.Find("T1"));
        Assert.All(WorldMap.Me.worldMapObjects, g => Assert.True(g.activeSelf));
        Assert.Same(WorldMap.Me.worldCamera, Camera.main);
        Run(3.5f);
        Assert.True(AudioManager.Me.worldMusic.volume > 0.99f && AudioManager.Me.combatMusic.volume < 0.01f);
        Assert.Equal(0, WorldMap.Me.currentLevelNumber);
        Assert.Equal("completedLevel", B(0).mySprite.sprite.name);
        Assert.True(B(1).myCollider.enabled && Fog(1) > 0.99f);
        Assert.Equal("discoveredLevel", B(1).mySprite.sprite.name);
        Assert.False(B(2).myCollider.enabled);
        Assert.Equal(0.300511f, B(0).mySprite.transform.localScale.x, 4);
        Assert.NotNull(B(1).pulseTween);
    }

    // Job 13 rule: only a first clear unlocks the next level; a retreat or a replay of a cleared level does not
    [Fact]
    public void OnlyAFirstClearUnlocks()
    {
        Enter();
        Press("Retreat");
        var bs = BattleSummary.Me;
        Assert.Equal("KILLS: 0\nLOSSES: 0\nTURNS: 1", bs.summaryLabel.text);
        Assert.All(bs.stars, s => Assert.False(s.enabled));
        Press("ReturnToMap");
        Run(1.2f);
        Assert.Contains("0=0", Saved);
        Assert.Equal(-1, WorldMap.Me.currentLevelNumber);
        Assert.False(B(1).myCollider.enabled);
        Play();
        Press("ForceWin");
        Press("ReturnToMap");
        Run(1.2f);
        Assert.Equal(0, WorldMap.Me.currentLevelNumber);
        Assert.True(B(1).myCollider.enabled);
        Play();
        Press("ForceWin");
        Press("ReturnToMap");
        Run(1.2f);
        Assert.Equal((0, 1), (WorldMap.Me.currentLevelNumber, Fuel.currentFuel));
        Assert.False(B(2).myCollider.enabled);
        Assert.Equal("hiddenLevel", B(2).mySprite.sprite.name);
    }

    // Job 13 rule: 3 stars minus one each for turns >= maxTurns, losses >= losses1, losses >= losses2; MEDIUM at most 2, a win at least 1, a retreat 0; the best kept
    [Theory]
    [InlineData("Hard", 4, 1, 0, false, 3, 3)]
    [InlineData("Normal", 4, 1, 0, false, 2, 2)]
    [InlineData("Hard", 5, 1, 0, false, 2, 2)]
    [InlineData("Hard", 4, 2, 0, false, 2, 2)]
    [InlineData("Hard", 4, 4, 0, false, 1, 1)]
    [InlineData("Hard", 5, 4, 0, false, 1, 1)]
    [InlineData("Normal", 1, 0, 3, false, 2, 3)]
    [InlineData("Hard", 1, 0, 2, true, 0, 2)]
    public void SummaryStars(string difficulty, int turns, int losses, int before, bool retreat, int earned, int kept)
    {
        Scenes.Specs[0].MaxTurns = 5; Scenes.Specs[0].Losses1 = 2; Scenes.Specs[0].Losses2 = 4;
        Enter(0, difficulty);
        LevelButton.current.stars = before;
        BattleSummary.turns = turns; BattleSummary.losses = losses;
        Press(retreat ? "Retreat" : "ForceWin");
        Assert.Equal(earned, BattleSummary.lastStarsEarned);
        Assert.Equal(earned, BattleSummary.Me.stars.Count(s => s.enabled && s.sprite.name == "fullStar"));
        Assert.Equal(kept, LevelButton.current.stars);
    }

    // Job 13: Retry pays again and reloads the level; when fuel is short it is off
    [Fact]
    public void RetryPaysAgainAndReloads()
    {
        var first = Enter();
        Press("Retreat");
        Press("Retry");
        Until(() => MechanicsScript.Inst != null && MechanicsScript.Inst != first && MechanicsScript.Inst.updateEnabled);
        Assert.Equal(4, Fuel.currentFuel);
        Assert.Single(UnityEngine.Object.FindObjectsOfType<BattleSummary>());
        Assert.Single(UnityEngine.Object.FindObjectsOfType<LevelInfo>(), i => i == LevelInfo.currentLevel);
        Assert.False(BattleSummary.Me.summaryWindow.activeSelf);
        Assert.Equal(4, MechanicsScript.Inst.Participants0.Players.Sum(p => p.Units.Count(u => u.Exists)));
        Fuel.PayFuel(2);
        Press("ForceWin");
        Assert.False(BattleSummary.Me.retryButton.interactable);
        Assert.False(Program.Press("Retry"));
    }

    // Job 5 rule: LevelInfo takes the selected difficulty's info, the override's when MechanicsScript.overrideDifficulty is on, else the first
    [Theory]
    [InlineData(DifficultyEnum.HARD, false, DifficultyEnum.HARD)]
    [InlineData(DifficultyEnum.MEDIUM, true, DifficultyEnum.HARD)]
    [InlineData(DifficultyEnum.EASY, false, DifficultyEnum.MEDIUM)]
    public void LevelInfoChoice(DifficultyEnum selected, bool overrideHard, DifficultyEnum expected)
    {
        if (overrideHard)
        {
            Engine.RegisterScene("Level1", () =>
            {
                Scenes.BuildLevel(0);
                var ms = GameObject.Find("MechanicsScript").GetComponent<MechanicsScript>();
                ms.overrideDifficulty = true; ms.difficultyOverride = DifficultyEnum.HARD;
            });
        }
        LevelInfo.selectedDifficulty = selected;
        var m = Enter();
        Assert.Equal(expected, LevelInfo.currentLevel.difficulty);
        Assert.Equal(expected == DifficultyEnum.HARD ? 3 : 2, m.Participants0.Players[1].Units.Count(u => u.Exists));
    }
}
