/*
 * Drives the level briefing popup. Show fills it from a LevelButton, the difficulty buttons set
 * LevelInfo.selectedDifficulty and tint the chosen button, and Play pays fuel and loads the level.
 * Play and Player use LevelButton.current rather than the button passed to Show.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Analytics;

public class LevelSelectionGUI : MonoBehaviour {

    public Sprite star;
    public Sprite emptyStar;

    public Text levelNameLabel;
    public Text levelObjectiveLabel;
    public Text fuelCostLabel;
    public Text levelTypeLabel;
    public Image fuelCostBG;
    public List<Image> stars = new List<Image>();
    public Image levelPreviewImage;
    public List<Sprite> briefingsSprite;
    public Button normalDiffButton;
    public Button hardDiffButton;
    bool loadingStarted;
    

    public void Show(LevelButton level)
    {
        fuelCostLabel.text = level.cost.ToString();
        gameObject.SetActive(true);
        // The first level.stars images get full stars and the rest get empty ones; zero stars
        // leaves all of them empty.
        if(level.stars > 0)
        {
            for (int i = 0; i < level.stars; i++)
                stars[i].sprite = star;

            for (int i = level.stars; i < stars.Count; i++)
                stars[i].sprite = emptyStar;
        }
        else
        {
            for (int i = 0; i < stars.Count; i++)
                stars[i].sprite = emptyStar;
        }

        

        levelNameLabel.text = level.displayLevelName;
        // Preview sprites are indexed by levelID, so briefingsSprite needs an entry for each level
        // ID.
        Sprite s = briefingsSprite[level.levelID];
        levelPreviewImage.sprite = s;
    }

    public void Play()
    {
        // loadingStarted blocks repeated taps until the scene has finished loading.
        if (loadingStarted)
            return;
        AudioManager.Me.Play(AudioClipEnum.UI_PLAY);
        // Without enough fuel the fuel screen opens and nothing is paid or loaded.
        if(LevelButton.current.cost > WorldMap.Me.fuelManager.currentFuel)
        {
            MainGUI.Me.ShowFuelGUI();
            return;
        }
        // Fuel is paid before loading starts. The load runs on the audio manager, which stays
        // active, so closing this popup does not stop it.
        WorldMap.Me.fuelManager.PayFuel(LevelButton.current.cost);
        loadingStarted = true;
        AudioManager.Me.StartCoroutine(Player());
    }

    IEnumerator Player()
    {
        // After 0.4 seconds, music crossfades to combat while the level scene loads additively,
        // leaving the world map scene loaded.
        yield return new WaitForSeconds(0.4f);
        AudioManager.Me.StartCoroutine(AudioManager.Me.LoadCombat());
        AsyncOperation async = SceneManager.LoadSceneAsync(LevelButton.current.levelName, LoadSceneMode.Additive);
        // Polls every 0.1 seconds; the world map is switched off and MainGUI hidden only once
        // loading has ended.
        while (!async.isDone)
        {
            yield return new WaitForSeconds(0.1f);
        }
        loadingStarted = false;
        WorldMap.Me.SwitchMaps(false);
       
        MainGUI.Me.gameObject.SetActive(false);
        
    }

    public void ClosePopup()
    {
        AudioManager.Me.Play(AudioClipEnum.UI_CANCEL);
        gameObject.SetActive(false);
    }

    public void SelectNormalDifficulty()
    {
        LevelInfo.selectedDifficulty = DifficultyEnum.MEDIUM;
        normalDiffButton.image.color = Color.white;
        // The unselected button is drawn at half brightness.
        hardDiffButton.image.color = new Color(0.5f, 0.5f, 0.5f, 1);
    }
    public void SelectHardDifficulty()
    {
        LevelInfo.selectedDifficulty = DifficultyEnum.HARD;
        hardDiffButton.image.color = Color.white;
        normalDiffButton.image.color = new Color(0.5f, 0.5f, 0.5f, 1);
    }
}
