/*
 * Each LevelInfo adds itself to MechanicsScript on Awake. The first one to wake whose difficulty
 * matches becomes currentLevel, using the override difficulty when overriding is on and the
 * selected difficulty otherwise. If none matched, the first to run Start takes the slot. Play sets
 * it outright. currentLevel is static, so a value left from an earlier set stays until replaced.
 */
using System.Collections.Generic;
using UnityEngine;

//levelinfo lets the mecahnicsscript know what units the player controls at the start of a level
public class LevelInfo : MonoBehaviour
{
    public static LevelInfo currentLevel;
    public int maxTurns;
    public int losses1; //losses needed for  1 star
    public int losses2; //losses needed for 2 stars
    public string levelName;
    public int id;
    public int stars;
    public int cost;
    public int playerIndex;
    public List<PlayerColorEnum> playerColors;
    public List<PosVect> player1SpawnPoints;
    public List<PosVect> player2SpawnPoints;
    public List<PosVect> player3SpawnPoints;
    public List<PosVect> player4SpawnPoints;

    public DifficultyEnum difficulty;
    public static DifficultyEnum selectedDifficulty;
    

    public void Play() {
        currentLevel = this;
    }

    void Awake()
    {
        MechanicsScript.Inst.levelInfos.Add(this);
        if (MechanicsScript.Inst.overrideDifficulty)
        {
            if (currentLevel == null  && MechanicsScript.Inst.difficultyOverride == difficulty)
            {
                currentLevel = this;
            }
        }
        else
        {
            if (currentLevel == null && selectedDifficulty == difficulty)
            {
                currentLevel = this;
            }
        }
    }

    void Start()
    {
        if (currentLevel == null)
        {
            currentLevel = this;
        }   
    }
}
