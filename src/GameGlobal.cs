/*
 * Holds the game's saved progress and settings in one singleton that survives scene loads, and
 * stores them as JSON in the app's persistent data folder. Awake loads the save file before it
 * spawns the sound manager, so the volumes that manager reads are already restored. Finishing a
 * level goes through toNextLevel, which raises progress, reports the score and achievements,
 * saves, and then picks a story scene or a level scene. GameInfo is the flat copy that Save and
 * Load convert to and from; currentLevel, TutorPhase and the checkpoint are not in it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameGlobal : MonoBehaviour
{
    /// <summary>
    /// Set by the first Awake to run; any later copy destroys itself, so only one object keeps
    /// state across scenes.
    /// </summary>
    private static GameGlobal _instance;

    public int langIndex;
    public int currentLevel;
    public int hinkals;
    public bool IsPro;
    public int TutorPhase;
    public bool RatedUs;
    public bool IsCheatedPro;
    public Vector2 LastCheckPointPosition;
    private string saveFilePath;
    public bool ShowBeginAd;
    public bool AdMobShow;
    public bool WasAdmobInited;

    public int hearts = 3;
    public int openedLevels = 1;
    public float musicVolume = 90f;
    public float audioVolume = 100f;
    public List<int> takenHinkals = new List<int>();
    public bool firstRun = true;

    public static GameGlobal instance
    {
        get
        {
            if (_instance != null)
            {
                return _instance;
            }
            // Adding the component runs Awake at once, which sets _instance, so the next access
            // returns this same object.
            return new GameObject("(singleton) GameGlobal").AddComponent<GameGlobal>();
        }
    }

    void Awake()
    {
        if (_instance != null)
        {
            Destroy(gameObject);
            return;
        }

        Environment.SetEnvironmentVariable("MONO_REFLECTION_SERIALIZER", "yes");
        DontDestroyOnLoad(gameObject);
        _instance = this;
        saveFilePath = Application.persistentDataPath + "/gochadata";
        Load();
        // Instantiated only after Load, because the sound manager's Awake reads musicVolume and
        // audioVolume from this object.
        Instantiate(Resources.Load("prefabs/SoundManager"));

        // Pause and the rate dialog set timeScale to 0; resetting it on every scene load keeps a
        // new scene from starting frozen.
        SceneManager.sceneLoaded += delegate (Scene scene, LoadSceneMode mode)
        {
            Time.timeScale = 1f;
        };
    }

    void Start()
    {
        SendScores();
    }

    /// <summary>
    /// Sums an arithmetic series in which level k is worth 5k+5 points (10, 15, 20, ...), adds one
    /// point per hinkal, and multiplies by ten. For example, openedLevels 3 and hinkals 10 give
    /// (20+2*5)*3/2 = 45, then (45+10)*10 = 550. The integer division is exact because the product
    /// equals 5n(n+3), which is always even.
    /// </summary>
    public int GetScores()
    {
        int levelScore = (20 + (openedLevels - 1) * 5) * openedLevels / 2;
        return (levelScore + hinkals) * 10;
    }

    /// <summary>
    /// The thresholds are cumulative and all are checked on every call, so each reached achievement
    /// is reported again each time. openedLevels above 3 means the third level has been cleared.
    /// </summary>
    public void ComputeAchievements()
    {
        if (openedLevels > 3)
        {
            UnlockAchievements("YOUR_ACHIEVEMENT_ID_LEVELS_3");
        }
        if (openedLevels > 6)
        {
            UnlockAchievements("YOUR_ACHIEVEMENT_ID_LEVELS_6");
        }
        if (openedLevels > 9)
        {
            UnlockAchievements("YOUR_ACHIEVEMENT_ID_LEVELS_9");
        }
        if (openedLevels > 12)
        {
            UnlockAchievements("YOUR_ACHIEVEMENT_ID_LEVELS_12");
        }
        if (openedLevels > 15)
        {
            UnlockAchievements("YOUR_ACHIEVEMENT_ID_LEVELS_15");
        }
        if (openedLevels > 18)
        {
            UnlockAchievements("YOUR_ACHIEVEMENT_ID_LEVELS_18");
        }
        if (hinkals >= 50)
        {
            UnlockAchievements("YOUR_ACHIEVEMENT_ID_HINKALS_50");
        }
        if (hinkals >= 100)
        {
            UnlockAchievements("YOUR_ACHIEVEMENT_ID_HINKALS_100");
        }
        if (hinkals >= 200)
        {
            UnlockAchievements("YOUR_ACHIEVEMENT_ID_HINKALS_200");
        }
    }

    private void UnlockAchievements(string achievementId)
    {
        Social.ReportProgress(achievementId, 100d, (bool success) => {
            Debug.Log("send achievementId - " + achievementId + ":" + success);
        });
    }

    /// <summary>
    /// Authentication is asynchronous; the score and achievements are sent only once it succeeds,
    /// and the callbacks only log the result.
    /// </summary>
    public void SendScores()
    {
        Social.localUser.Authenticate((bool authenticated) => {
            if (authenticated)
            {
                string leaderboardId = "YOUR_LEADERBOARD_ID";
                Social.ReportScore(GetScores(), leaderboardId, (bool posted) => {
                    Debug.Log("posted to leaderboard:" + posted.ToString());
                });
                ComputeAchievements();
            }
        });
    }

    public void toNextLevel()
    {
        // Only finishing the highest opened level unlocks a new one; replaying an earlier level
        // leaves openedLevels unchanged.
        if (currentLevel == openedLevels)
        {
            openedLevels++;
        }
        SendScores();
        Save();

        int nextLevel = currentLevel + 1;
        // Progress was saved before currentLevel changes; clearing the checkpoint makes the next
        // level start from its beginning.
        LastCheckPointPosition = Vector2.zero;
        currentLevel = nextLevel;

        // Levels 4, 7, 10, 13, 16 and 19 open with a story scene instead of the level scene. For
        // example, clearing level 3 sets currentLevel to 4 and loads story-single, not level-4.
        switch (nextLevel)
        {
            case 4:
                SceneManager.LoadScene("scenes/stories/story-single");
                return;
            case 7:
                SceneManager.LoadScene("scenes/stories/story-2");
                return;
            case 10:
                SceneManager.LoadScene("scenes/stories/story-3");
                return;
            case 13:
                SceneManager.LoadScene("scenes/stories/story-4");
                return;
            case 16:
                SceneManager.LoadScene("scenes/stories/story-5");
                return;
            case 19:
                SceneManager.LoadScene("scenes/stories/story-6");
                return;
            default:
                SceneManager.LoadScene("scenes/levels/level-" + nextLevel);
                return;
        }
    }

    /// <summary>
    /// On the first run the language is chosen once from the system language, Russian giving index
    /// 0 and anything else 1, and then saved so later runs keep it.
    /// </summary>
    public void loadLanguage()
    {
        if (firstRun)
        {
            if (Application.systemLanguage.ToString() == "Russian")
            {
                langIndex = 0;
            }
            else
            {
                langIndex = 1;
            }
            firstRun = false;
            Save();
        }

        if (langIndex == 0)
        {
            Lang.instance.loadLang("ru");
        }
        else
        {
            Lang.instance.loadLang("en");
        }
    }

    public void initMusic()
    {
        SoundManager.instance.playMusic("main");
    }

    /// <summary>
    /// takenHinkals is handed over as the same list, and the JSON text replaces any previous file.
    /// </summary>
    public void Save()
    {
        GameInfo data = new GameInfo();
        data.hearts = hearts;
        data.openedLevels = openedLevels;
        data.musicVolume = musicVolume;
        data.audioVolume = audioVolume;
        data.langIndex = langIndex;
        data.hinkals = hinkals;
        data.firstRun = firstRun;
        data.takenHinkals = takenHinkals;
        data.IsPro = IsPro;
        data.IsCheatedPro = IsCheatedPro;
        data.RatedUs = RatedUs;

        File.WriteAllText(saveFilePath, JsonUtility.ToJson(data));
    }

    /// <summary>
    /// A missing file, text that JsonUtility rejects with ArgumentException, or a null result all
    /// leave the field defaults in place.
    /// </summary>
    public void Load()
    {
        if (File.Exists(saveFilePath))
        {
            GameInfo data;
            try
            {
                data = JsonUtility.FromJson<GameInfo>(File.ReadAllText(saveFilePath));
            }
            catch (ArgumentException)
            {
                return;
            }
            if (data == null)
            {
                return;
            }

            hearts = data.hearts;
            openedLevels = data.openedLevels;
            musicVolume = data.musicVolume;
            audioVolume = data.audioVolume;
            langIndex = data.langIndex;
            hinkals = data.hinkals;
            firstRun = data.firstRun;
            takenHinkals = data.takenHinkals;
            IsPro = data.IsPro;
            IsCheatedPro = data.IsCheatedPro;
            RatedUs = data.RatedUs;
        }
    }
}

[Serializable]
class GameInfo
{
    public int hearts;
    public int openedLevels;
    public float musicVolume;
    public float audioVolume;
    public int langIndex;
    public int hinkals;
    public List<int> takenHinkals;
    public bool firstRun;
    public bool IsPro;
    public bool IsCheatedPro;
    public bool RatedUs;
}
