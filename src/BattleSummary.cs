/*
 * Ends a battle by computing a star rating from the static kills, losses and turns counters,
 * reporting the result to Unity Analytics, marking the level complete and showing the summary
 * window. Start resets those counters and opens the tutorial on first run only. ReturnToMap saves,
 * unloads the level scene, destroys leftover objects and returns to the world map, showing the
 * next level only if this battle completed the level for the first time. The other buttons forward
 * to MechanicsScript.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Linq;

public class BattleSummary : MonoBehaviour {

    public GameObject summaryWindow;
    public static int lastStarsEarned = 0;
    public Text summaryLabel;
    public Text levelNameLabel;
    public List<Image> stars;
    public Button UndoButton;
    public static BattleSummary Me = null;
    public static int kills = 0;
    public static int losses = 0;
    public static int turns = 0;
    public Image frame;
    public Sprite fullStar;
    public Sprite emptyStar;
    public Button retryButton;
    bool animate;
    public TutorialWindow tutorial;
    bool started = false;

    // Use this for initialization
    void Start () {
        Me = this;
        lastStarsEarned = 0;
        kills = 0;
        losses = 0;
        // Turns count from 1, which is the value shown in the summary and compared with maxTurns.
        turns = 1;
        animate = false;
        // The Tutorial key marks the first run; once it exists the tutorial stays closed and
        // TutorialWindow.canContinue is set directly.
        if (!PlayerPrefs.HasKey("Tutorial"))
        {
            PlayerPrefs.SetInt("Tutorial", 1);
            tutorial.gameObject.SetActive(true);
        }
        else
        {
            TutorialWindow.canContinue = true;
        }
        
    }

    public void Show(CombatResultsEnum result)
    {
        // Show runs at most once per instance; later calls, including ForceWin, return here.
        if (started)
            return;
        // Retry is greyed out and disabled when current fuel is below the level's cost.
        if(WorldMap.Me.fuelManager.currentFuel < LevelButton.current.cost)
        {
            retryButton.interactable = false;
            retryButton.image.color = Color.gray;
        }
        else
        {
            retryButton.interactable = true;
            retryButton.image.color = Color.white;
        }
        levelNameLabel.text = LevelInfo.currentLevel.levelName.ToUpper();
        started = true;
        // Starts at three and drops one each for reaching maxTurns, losses1 and losses2, and
        // MEDIUM caps it at two. Example: 12 turns with maxTurns 10, and 1 loss with losses1 at 1
        // and losses2 at 3, gives 3 - 1 - 1 = 1.
        lastStarsEarned = 3;
        if (turns >= LevelInfo.currentLevel.maxTurns)
            lastStarsEarned--;
        if (losses >= LevelInfo.currentLevel.losses1)
            lastStarsEarned--;
        if (losses >= LevelInfo.currentLevel.losses2)
            lastStarsEarned--;
        if (LevelInfo.selectedDifficulty == DifficultyEnum.MEDIUM)
            if (lastStarsEarned > 2)
                lastStarsEarned = 2;
        string eventName = "levelCompleted";
        Dictionary<string, object> eventParameters = new Dictionary<string, object>();
        eventParameters.Add("levelID", LevelButton.current.levelID);
        eventParameters.Add("combatResult", result.ToString());
        eventParameters.Add("turns", turns );
        eventParameters.Add("time", MechanicsScript.Inst.stopwatchFromLevelStart.ElapsedMilliseconds);
        // The event is sent before the result is applied, so it carries turns and elapsed
        // milliseconds but no star count.
        Analytics.CustomEvent(eventName, eventParameters);

        if (result == CombatResultsEnum.LOSE || result == CombatResultsEnum.RETREAT)
            lastStarsEarned = 0;
        else
        {
            // Any result other than LOSE or RETREAT completes the level with at least one star.
            if (lastStarsEarned < 1)
                lastStarsEarned = 1;
            // Only a first completion advances currentLevelNumber, gives the next button the
            // completed sprite and sets animate for ReturnToMap.
            if (!LevelButton.current.completed)
            {
                animate = true;
                WorldMap.Me.currentLevelNumber += 1;
                WorldMap.Me.levelButtons[WorldMap.Me.currentLevelNumber].mySprite.sprite = WorldMap.Me.completedLevelSprite;
            }
            LevelButton.current.completed = true;
        }
        
        // The level keeps its best star count, so a worse replay never lowers it.
        LevelButton.current.stars = Mathf.Max(LevelButton.current.stars, lastStarsEarned);
        

        summaryWindow.SetActive(true);
        int i;
        if (result == CombatResultsEnum.WIN)
        {
            summaryLabel.text = "LOSSES: " + losses + "\nTURNS: " + turns;
            for (i = 0; i < stars.Count; i++)
            {
                stars[i].enabled = true;
                stars[i].rectTransform.localScale = Vector3.zero;
                // Each star grows from zero to full size over 0.3 seconds, starting 0.1 seconds
                // after the one before it.
                stars[i].rectTransform.DOScale(1, 0.3f).SetEase(Ease.OutBack).SetDelay(i*0.1f);
                if (i < lastStarsEarned)
                    stars[i].sprite = fullStar;
                else
                    stars[i].sprite = emptyStar;
                
            }
        }
        else
        {
            // Results other than WIN hide the stars and add the kill count to the label.
            summaryLabel.text = "KILLS: " + kills + "\nLOSSES: " + losses + "\nTURNS: " + turns;
            for (i = 0; i < stars.Count; i++)
            {
                stars[i].enabled = false;
            }
        }
    }

    public void Retry()
    {
        MechanicsScript.Inst.Cleanup();
    }

    public void ReturnToMap()
    {
        WorldMap.Me.Save();
        MechanicsScript.Inst.Cleanup();

        SceneManager.UnloadScene(LevelInfo.currentLevel.levelName);
        

        // Every active object is gathered; all except the world map objects, event system,
        // WorldMap, DOTween object, AudioManager and AudioManager's direct children are destroyed,
        // clearing what the level left behind.
        List<GameObject> allGo = FindObjectsOfType<GameObject>().ToList();
        for (int i = 0; i < WorldMap.Me.worldMapObjects.Count; i++)
            allGo.Remove(WorldMap.Me.worldMapObjects[i]);
        allGo.Remove(WorldMap.Me.guiEventSystem);
        allGo.Remove(WorldMap.Me.gameObject);
        allGo.Remove(WorldMap.Me.dotween);
        allGo.Remove(AudioManager.Me.gameObject);
        for (int i = 0; i < allGo.Count; i++)
            if (allGo[i].transform.parent != AudioManager.Me.transform)
                Destroy(allGo[i]);
        
        
        // Music crossfades back to the world track before the map is switched on.
        AudioManager.Me.StartCoroutine(AudioManager.Me.LoadWorld());
        WorldMap.Me.SwitchMaps(true);
        if(animate)
            WorldMap.Me.ShowNextLevel();
        
    }

    public void ForceWin()
    {
        Show(CombatResultsEnum.WIN);
    }

    

    public void Reset()
    {
        MechanicsScript.Inst.Reset();
    }
    
    public void Unod()
    {
        MechanicsScript.Inst.DoTheMoveUndo();
    }

    public void FinishCombat()
    {
        MechanicsScript.Inst.FinishCombat();
    }
    
}
