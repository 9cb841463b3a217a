/*
 * These xUnit tests drive the game's managers through a simulated engine and check what each flow
 * leaves behind: the GameGlobal fields, the JSON save file "gochadata" in persistentDataPath,
 * sound sources, Social reports, and ad and store counters. Every class derives from GameTest, so
 * each test begins with a reset engine and an empty save folder, and the singletons
 * GameGlobal.instance, SoundManager.instance and Lang.instance are recreated on first use. A scene
 * must be registered with Engine.RegisterScene before game code loads it. Seconds turns time into
 * 0.02 s frames, and most timing values sit just before or just after a threshold.
 */
using System;
using System.IO;
using System.Reflection;
using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class BootTests : GameTest
{
    [Fact]
    public void MenuSceneBootsGlobalPlaysMainMusicAndResetsLevel()
    {
        // The global is kept so the last assertion can prove that two scene loads reuse the same
        // object.
        GameGlobal global = GameGlobal.instance;
        // A non-zero level makes the reset to 0 on the menu boot visible.
        global.currentLevel = 5;
        LoadScene("scenes/Menu", 0, () => new GameObject("InitGame").AddComponent<InitGame>());

        Assert.Equal(0, GameGlobal.instance.currentLevel);
        Assert.Equal("main", SoundManager.instance.musicSource.clip.name);
        Assert.True(SoundManager.instance.musicSource.isPlaying);
        // Booting reports the current total from GetScores to Social.
        Assert.Contains(Social.Scores, s => s.score == GameGlobal.instance.GetScores());
        // The SelectLevel build adds nothing, so only objects that survive the load can bring the
        // time scale from 0 back to 1.
        Time.timeScale = 0f;
        LoadScene("scenes/SelectLevel", 1, () => { });
        Assert.Equal(1f, Time.timeScale);
        Assert.Same(global, GameGlobal.instance);
    }
}

public class SaveTests : GameTest
{
    /// <summary>
    /// The save folder is kept across Engine.Reset and set again afterwards, so the next global
    /// created reads the file the previous run wrote.
    /// </summary>
    static void Reboot()
    {
        string folder = Application.persistentDataPath;
        Engine.Reset();
        Application.persistentDataPath = folder;
    }

    [Fact]
    public void SavedValuesAreReadBackOnNextBoot()
    {
        // Every saved field gets a value other than its default, so a field that is not stored or
        // not read back fails the comparison.
        GameGlobal g = GameGlobal.instance;
        (g.hearts, g.openedLevels, g.musicVolume, g.audioVolume, g.langIndex, g.hinkals) = (2, 7, 40f, 60f, 0, 30);
        (g.firstRun, g.IsPro, g.IsCheatedPro, g.RatedUs) = (false, true, true, true);
        g.takenHinkals.Add(3);
        g.Save();
        Assert.True(File.Exists(Application.persistentDataPath + "/gochadata"));

        Reboot();
        // After Reboot this is a new global loaded from disk, not the object that saved.
        g = GameGlobal.instance;
        Assert.Equal((2, 7, 40f, 60f, 0, 30), (g.hearts, g.openedLevels, g.musicVolume, g.audioVolume, g.langIndex, g.hinkals));
        Assert.Equal((false, true, true, true), (g.firstRun, g.IsPro, g.IsCheatedPro, g.RatedUs));
        Assert.Equal(new[] { 3 }, g.takenHinkals);
    }

    [Fact]
    public void MalformedOrMissingSaveLeavesDefaults()
    {
        // With no save file present, these are the defaults: 1 opened level, music at 90 and a
        // first run.
        Assert.Equal((1, 90f, true), (GameGlobal.instance.openedLevels, GameGlobal.instance.musicVolume, GameGlobal.instance.firstRun));
        // Truncated JSON that does not parse must not half-apply the openedLevels value of 5.
        File.WriteAllText(Application.persistentDataPath + "/gochadata", "{\"openedLevels\": 5,");
        Reboot();
        Assert.Equal((1, 90f, true), (GameGlobal.instance.openedLevels, GameGlobal.instance.musicVolume, GameGlobal.instance.firstRun));
    }
}

public class ScoreTests : GameTest
{
    [Fact]
    public void ScoresAndPassedAchievementsAreReported()
    {
        GameGlobal g = GameGlobal.instance;
        (g.openedLevels, g.hinkals) = (3, 49);
        // At 3 opened levels and 49 hinkals both achievement thresholds are missed, so Save
        // reports nothing.
        g.SendScores();
        Assert.Empty(Social.Achievements);

        (g.openedLevels, g.hinkals) = (4, 50);
        // With 4 opened levels and 50 hinkals the total is 1200, and this same value is then
        // posted to the leaderboard.
        Assert.Equal(1200, g.GetScores());
        g.SendScores();
        Assert.Equal(("YOUR_LEADERBOARD_ID", 1200L), Social.Scores[^1]);
        // At 4 opened levels, level 3 counts as passed, and 50 hinkals just reaches the second
        // threshold. Achievements are reported in this order.
        Assert.Equal(new[] { "YOUR_ACHIEVEMENT_ID_LEVELS_3", "YOUR_ACHIEVEMENT_ID_HINKALS_50" }, Social.Achievements);
    }
}

public class ProgressionTests : GameTest
{
    /// <summary>
    /// Sets a checkpoint so the test can see it cleared, finishes the level, runs one frame so the
    /// queued scene load completes, and returns the scene that was loaded.
    /// </summary>
    static string Next(int level, int opened)
    {
        (GameGlobal.instance.currentLevel, GameGlobal.instance.openedLevels) = (level, opened);
        GameGlobal.instance.LastCheckPointPosition = new Vector2(3f, 1f);
        GameGlobal.instance.toNextLevel();
        Engine.RunFrames(1);
        return SceneManager.GetActiveScene().path;
    }

    [Fact]
    public void NextLevelOpensSavesClearsCheckpointAndLoadsStoryOrLevel()
    {
        // All story scenes share build index 2 because only their paths are compared.
        foreach (string path in new[] { "story-single", "story-2", "story-3", "story-4", "story-5", "story-6" })
        {
            Engine.RegisterScene("scenes/stories/" + path, 2, () => { });
        }
        Engine.RegisterScene("scenes/levels/level-6", 6, () => { });

        // Finishing level 3 while 3 levels are open opens level 4, saves at once and goes to the
        // single story scene.
        Assert.Equal("scenes/stories/story-single", Next(3, 3));
        Assert.Equal(4, GameGlobal.instance.openedLevels);
        Assert.Contains("\"openedLevels\":4", File.ReadAllText(Application.persistentDataPath + "/gochadata"));
        Assert.Equal(Vector2.zero, GameGlobal.instance.LastCheckPointPosition);
        // Level 5 has no story after it and leads straight to level 6.
        Assert.Equal("scenes/levels/level-6", Next(5, 5));
        // With 20 levels open nothing new is opened. Levels 6, 9, 12, 15 and 18 lead to story-2
        // through story-6 in turn.
        for (int level = 6, story = 2; level <= 18; level += 3, story++)
        {
            Assert.Equal("scenes/stories/story-" + story, Next(level, 20));
        }
    }

    [Fact]
    public void FinishingAnOlderLevelOpensNone()
    {
        Engine.RegisterScene("scenes/levels/level-3", 3, () => { });
        // Finishing level 2 while 5 are open loads level 3 and leaves openedLevels at 5.
        Assert.Equal("scenes/levels/level-3", Next(2, 5));
        Assert.Equal(5, GameGlobal.instance.openedLevels);
    }
}

public class LanguageTests : GameTest
{
    /// <summary>
    /// These are the translation keys checked in both languages.
    /// </summary>
    static readonly string[] keys = { "loading_ad", "tutor_phase_1", "tutor_phase_1_end", "tutor_phase_2", "tutor_phase_2_end",
        "tutor_phase_3", "tutor_phase_4", "tutor_phase_4_1", "tutor_phase_5", "tutor_phase_6" };

    [Fact]
    public void FirstRunPicksSystemLanguageAndLabelsTranslate()
    {
        // The system language is set before anything touches the global, so the first-run language
        // choice sees it.
        Application.systemLanguage = SystemLanguage.Russian;
        var label = new GameObject("Label").AddComponent<Text>();
        label.text = "loading_ad";
        // Adding TranslateUIText replaces the label's key with the translated text at once.
        label.gameObject.AddComponent<TranslateUIText>();

        Assert.Equal("Загрузка рекламы...\nПожалуйста, подождите", label.text);
        // On a first run, Russian maps to language index 0, the first-run flag is cleared and the
        // choice is saved.
        Assert.Equal((0, false), (GameGlobal.instance.langIndex, GameGlobal.instance.firstRun));
        Assert.Contains("\"langIndex\":0,", File.ReadAllText(Application.persistentDataPath + "/gochadata"));
        // Each key's Russian text contains a lowercase Cyrillic letter.
        Assert.All(keys, k => Assert.Matches("[а-я]", Lang.instance.t[k]));
        Lang.instance.loadLang("en");
        // After loadLang("en") each text starts with a Latin capital followed by a lowercase
        // letter.
        Assert.All(keys, k => Assert.Matches("^[A-Z][a-z]", Lang.instance.t[k]));
    }
}

public class SoundTests : GameTest
{
    [Fact]
    public void SceneIndexPicksMusicAndBackground()
    {
        // Creating the global also creates the sound manager.
        SoundManager sound = Sound();
        // Build index 8 selects the "beach" clip for both the music and the background source.
        LoadScene("scenes/levels/level-4", 8, () => { });
        Assert.Equal(("beach", true), (sound.musicSource.clip.name, sound.musicSource.isPlaying));
        Assert.Equal(("beach", true), (sound.BackgroundSource.clip.name, sound.BackgroundSource.isPlaying));

        SoundManager duplicate = null;
        // A second SoundManager created during the load must stay silent while the first one keeps
        // playing.
        LoadScene("scenes/SelectLevel", 1, () => duplicate = ((GameObject)UnityEngine.Object.Instantiate(Resources.Load("prefabs/SoundManager"))).GetComponent<SoundManager>());
        // Build index 1 switches the music back to "main" and stops the background.
        Assert.Equal("main", sound.musicSource.clip.name);
        Assert.False(sound.BackgroundSource.isPlaying);
        Assert.False(duplicate.musicSource.isPlaying);
    }

    [Fact]
    public void EffectsWaitUnlessAlwaysPlayedAndVolumesFollowSettings()
    {
        GameGlobal.instance.musicVolume = 50f;
        SoundManager sound = Sound();
        // "farm" arrives while "jump" is still playing and is dropped, not queued.
        sound.playEfx("jump");
        sound.playEfx("farm");
        Assert.Equal("jump", sound.efxSource.clip.name);
        // These four clips replace whatever the effect source is playing.
        foreach (string always in new[] { "shot", "click", "eat", "lezginka" })
        {
            sound.playEfx(always);
            Assert.Equal(always, sound.efxSource.clip.name);
        }
        // Gocha's voice has its own source, separate from the effects.
        sound.PlayGocha("jump");
        Assert.Equal(("jump", true), (sound.GochaSource.clip.name, sound.GochaSource.isPlaying));
        sound.SetVolumes();
        // A music volume of 50 becomes a source volume of 0.5.
        Assert.Equal((0.5f, 1f), (sound.musicSource.volume, sound.efxSource.volume));
    }
}

public class PauseTests : GameTest
{
    [Fact]
    public void PauseTogglesMenuTimeAndMusicAndExitGoesToLevelSelect()
    {
        SoundManager sound = Sound();
        PauseManager pause = null;
        LoadScene("scenes/levels/level-1", 5, () =>
        {
            pause = new GameObject("Pause").AddComponent<PauseManager>();
            pause.pauseMenu = new GameObject("PauseMenu");
            pause.pauseMenu.SetActive(false);
        });

        // Pausing shows the menu, sets the time scale to 0 and pauses both the music and the
        // background.
        pause.Pause();
        Assert.Equal((true, 0f, false, false), (pause.pauseMenu.activeSelf, Time.timeScale, sound.musicSource.isPlaying, sound.BackgroundSource.isPlaying));
        pause.onPlayPressed();
        Assert.Equal((false, 1f, true, true), (pause.pauseMenu.activeSelf, Time.timeScale, sound.musicSource.isPlaying, sound.BackgroundSource.isPlaying));
        Assert.Equal("click", sound.efxSource.clip.name);

        // onExitPressed loads SelectLevel, so it must be registered first. The load finishes on
        // the next frame.
        Engine.RegisterScene("scenes/SelectLevel", 1, () => { });
        pause.onExitPressed();
        Engine.RunFrames(1);
        Assert.Equal("scenes/SelectLevel", SceneManager.GetActiveScene().path);
    }
}

public class DeathTests : GameTest
{
    /// <summary>
    /// Each Level call rebuilds these, so a changed reference shows that the scene was reloaded.
    /// </summary>
    DieManager dieManager;
    GochaController gocha;

    /// <summary>
    /// Gravity is off so Gocha stays where a reload places it. The die menu starts hidden with a
    /// Play button and a label. extra runs last so it can use the new dieManager.
    /// </summary>
    void Level(int level, int buildIndex = 8, Action extra = null)
    {
        GameGlobal.instance.currentLevel = level;
        LoadScene("scenes/levels/level-" + level, buildIndex, () =>
        {
            gocha = Add<GochaController>("Gocha");
            gocha.gameObject.AddComponent<Rigidbody2D>().gravityScale = 0f;
            var menu = new GameObject("DieMenu");
            menu.SetActive(false);
            Add<Button>("Play").transform.parent = menu.transform;
            Add<Text>("Label").transform.parent = menu.transform;
            dieManager = Add<DieManager>("DieManager");
            dieManager.AdManager = dieManager.gameObject.AddComponent<AdManager>();
            dieManager.DieMenu = menu;
            extra?.Invoke();
        });
    }

    /// <summary>
    /// Kills Gocha, waits, checks the checkpoint state, and returns true only if the scene was
    /// rebuilt during the wait.
    /// </summary>
    bool Reloads(float seconds, bool checkpointKept)
    {
        DieManager before = dieManager;
        gocha.die = true;
        Seconds(seconds);
        Assert.Equal(checkpointKept, GameGlobal.instance.LastCheckPointPosition != Vector2.zero);
        return before != dieManager;
    }

    [Fact]
    public void TutorialRestartsAtThePhaseStart()
    {
        // In the tutorial level the tutor places phase_0_p at (1, 2), which becomes the
        // checkpoint.
        Level(30, 30, () => dieManager.TutorManager = TutorTests.Build());
        Assert.True(Reloads(0.6f, true));
        Assert.Equal(new Vector2(1f, 2f), GameGlobal.instance.LastCheckPointPosition);
        Assert.Equal(new Vector2(1f, 2f), (Vector2)gocha.transform.position);
    }

    [Fact]
    public void ProPlayerReloadsKeepingCheckpoint()
    {
        // A pro player skips the die menu, and the reload puts Gocha at the kept checkpoint.
        GameGlobal.instance.IsPro = true;
        GameGlobal.instance.LastCheckPointPosition = new Vector2(4f, 1f);
        Level(5);
        Assert.True(Reloads(0.6f, true));
        Assert.Equal(4f, gocha.transform.position.x);
    }

    [Fact]
    public void DieMenuPausesAndReloadsWithoutCheckpointWhenNothingIsPressed()
    {
        // No reward ad is to be had; that alone must not drop the checkpoint.
        RewardBasedVideoAd.Instance.NoFill = true;
        GameGlobal.instance.LastCheckPointPosition = new Vector2(4f, 1f);
        Level(5);
        // Within 2.9 s no reload happens. The die menu is shown instead and time is paused.
        Assert.False(Reloads(2.9f, true));
        Assert.Equal((true, 0f), (dieManager.DieMenu.activeSelf, Time.timeScale));
        // 0.2 s later (3.1 s in all) the level reloads and the checkpoint is dropped.
        Assert.True(Reloads(0.2f, false));
    }

    [Fact]
    public void PlayShowsRewardAdAndFinishedAdKeepsCheckpoint()
    {
        GameGlobal.instance.LastCheckPointPosition = new Vector2(4f, 1f);
        Level(5);
        // The level is loaded twice, so a manager from the first load could also hear the ad.
        Level(5);
        // The value before the press is kept, so a single toggle can be detected.
        bool adMobShow = GameGlobal.instance.AdMobShow;
        Assert.False(Reloads(0.1f, true));
        // Pressing Play on the die menu requests the reward ad.
        dieManager.DieMenu.GetComponentInChildren<Button>().onClick.Invoke();
        // Only the loaded level's manager hears the ad, so the flag turns once.
        Assert.NotEqual(adMobShow, GameGlobal.instance.AdMobShow);
        // The label shows the loading_ad text in the current language, English here.
        Assert.Equal("Loading the ad...\nPlease wait", dieManager.DieMenu.GetComponentInChildren<Text>().text);
        // The reload comes 5.8 to 6.0 s after the press and keeps the checkpoint because the ad
        // finished.
        Assert.False(Reloads(5.8f, true));
        Assert.True(Reloads(0.2f, true));
    }

    [Fact]
    public void EarlyLevelsKeepCheckpointAndOfflineDropsIt()
    {
        GameGlobal.instance.LastCheckPointPosition = new Vector2(4f, 1f);
        Level(3);
        // On level 3 the checkpoint survives an immediate reload.
        Assert.True(Reloads(0.2f, true));
        // When offline, level 5 reloads at once but drops the checkpoint.
        Application.internetReachability = NetworkReachability.NotReachable;
        Level(5);
        Assert.True(Reloads(0.2f, false));
    }

    [Fact]
    public void WithoutCheckpointRestartsWithInterstitialEveryOtherDeath()
    {
        // Level 2 with no checkpoint restarts at once after each death.
        Level(2);
        Assert.True(Reloads(0.6f, false));
        // InterstitialAd.Shown is not reset by the reload, so the second death shows the first
        // interstitial.
        Assert.Equal(0, InterstitialAd.Shown);
        Assert.True(Reloads(0.6f, false));
        Assert.Equal(1, InterstitialAd.Shown);
    }
}

public class AdTests : GameTest
{
    /// <summary>
    /// This holds the value last passed to the reward callback. It stays null until the callback is
    /// called.
    /// </summary>
    bool? rewarded;

    /// <summary>
    /// Sets the flags and callback before the first frame so the manager's start-up sees them and
    /// loads the matching ads.
    /// </summary>
    AdManager Ads(bool admob, bool reward)
    {
        var ads = Add<AdManager>("Ads");
        (ads.IsAdmobShow, ads.IsRewardShow, ads.RewardCallback) = (admob, reward, r => rewarded = r);
        Engine.RunFrames(1);
        return ads;
    }

    [Fact]
    public void OnlineInitialisesOnceAndShowsWhatItsFlagsLoad()
    {
        Ads(true, true).ShowReward();
        Assert.True(rewarded);
        Ads(true, false).ShowInterstitial();
        // Two AdMob managers result in one MobileAds initialisation.
        Assert.Equal((1, 1), (MobileAds.Initializations, InterstitialAd.Shown));

        rewarded = null;
        // With AdMob off both ad kinds go through Unity Ads, and each show is counted in
        // Advertisement.Shown.
        AdManager unityAds = Ads(false, false);
        unityAds.ShowInterstitial();
        unityAds.ShowReward();
        Assert.Equal((2, true), (Advertisement.Shown, rewarded));
    }

    [Fact]
    public void OfflineLoadsNothingAndRewardReportsFalse()
    {
        Application.internetReachability = NetworkReachability.NotReachable;
        AdManager ads = Ads(true, true);
        ads.ShowReward();
        ads.ShowInterstitial();
        // When offline nothing initialises, nothing is shown and the reward callback reports
        // false.
        Assert.Equal((false, 0, 0), (rewarded, MobileAds.Initializations, InterstitialAd.Shown));
    }
}

public class PurchaseTests : GameTest
{
    public PurchaseTests()
    {
        // Each test is a new run of the game, whose store is not yet started.
        foreach (string field in new[] { "_mStoreController", "_mStoreExtensionProvider" })
        {
            // These static fields are cleared through reflection because they are private.
            typeof(PurchaseManager).GetField(field, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        }
    }

    /// <summary>
    /// One frame lets the manager start and connect its buttons.
    /// </summary>
    static PurchaseManager Shop()
    {
        var shop = Add<PurchaseManager>("Shop");
        shop.BuyButton = Add<Button>("Buy");
        shop.RestoreButton = Add<Button>("Restore");
        Engine.RunFrames(1);
        return shop;
    }

    [Fact]
    public void BuyMakesProOnlyWhenTheStorePays()
    {
        PurchaseManager shop = Shop();
        // The store does not pay by default, so buying leaves IsPro false.
        shop.BuyButton.onClick.Invoke();
        Assert.False(GameGlobal.instance.IsPro);

        UnityPurchasing.StorePays = true;
        shop.BuyButton.onClick.Invoke();
        Assert.True(GameGlobal.instance.IsPro);
        Assert.Contains("\"IsPro\":true", File.ReadAllText(Application.persistentDataPath + "/gochadata"));
        // After a paid purchase the Buy button is hidden.
        Assert.False(shop.BuyButton.gameObject.activeSelf);
        // A new shop hides its Buy button at start-up because IsPro is already saved.
        Assert.False(Shop().BuyButton.gameObject.activeSelf);
    }

    [Fact]
    public void RestoreAsksTheStoreOnAppleOnly()
    {
        // Console output is captured because Restore only logs its result.
        TextWriter stdout = Console.Out;
        var log = new StringWriter();
        Console.SetOut(log);
        PurchaseManager shop = Shop();
        // The first press is on the default platform (LinuxPlayer) and is refused. The second
        // press, on IPhonePlayer, continues.
        shop.RestoreButton.onClick.Invoke();
        Application.platform = RuntimePlatform.IPhonePlayer;
        shop.RestoreButton.onClick.Invoke();
        Console.SetOut(stdout);

        Assert.Contains("RestorePurchases FAIL. Not supported on this platform. Current = LinuxPlayer", log.ToString());
        Assert.Contains("RestorePurchases continuing: True", log.ToString());
    }
}

public class RateUsTests : GameTest
{
    /// <summary>
    /// Level 4 is current, so moving on loads level 5, which is registered first. The dialog pauses
    /// the game as soon as it shows.
    /// </summary>
    RateUsManager Dialog()
    {
        GameGlobal.instance.currentLevel = 4;
        Engine.RegisterScene("scenes/levels/level-5", 9, () => { });
        RateUsManager rate = null;
        LoadScene("scenes/levels/level-4", 8, () =>
        {
            Add<Camera>("Camera");
            rate = Add<RateUsManager>("RateUs");
            rate.gameObject.AddComponent<Canvas>();
            (rate.OkButton, rate.RemindButton) = (Add<Button>("Ok"), Add<Button>("Remind"));
        });
        Assert.Equal(0f, Time.timeScale);
        return rate;
    }

    [Fact]
    public void OkOpensStoreSavesRatedAndGoesOn()
    {
        // OK opens the Play Store page, saves RatedUs and loads the next level with time running
        // again.
        Dialog().OkButton.onClick.Invoke();
        Engine.RunFrames(1);
        Assert.StartsWith("https://play.google.com/store/apps/details", Application.OpenedURL);
        Assert.Contains("\"RatedUs\":true", File.ReadAllText(Application.persistentDataPath + "/gochadata"));
        Assert.Equal(("scenes/levels/level-5", 1f), (SceneManager.GetActiveScene().path, Time.timeScale));
    }

    [Fact]
    public void RemindGoesOnOnly()
    {
        Dialog().RemindButton.onClick.Invoke();
        Engine.RunFrames(1);
        // Remind opens no URL and leaves RatedUs false.
        Assert.Equal((null, false), (Application.OpenedURL, GameGlobal.instance.RatedUs));
        Assert.Equal("scenes/levels/level-5", SceneManager.GetActiveScene().path);
    }
}

public class StoryTests : GameTest
{
    /// <summary>
    /// ToScene has no "scenes/" prefix, yet the test expects "scenes/levels/level-4" to be loaded.
    /// </summary>
    StoryManager Story()
    {
        Engine.RegisterScene("scenes/levels/level-4", 8, () => { });
        StoryManager story = null;
        LoadScene("scenes/stories/story-single", 2, () =>
        {
            story = Add<StoryManager>("Story");
            story.SkipButton = Add<Button>("Skip");
            story.ProgressIcon = new GameObject("Progress");
            story.ProgressIcon.SetActive(false);
            story.ToScene = "levels/level-4";
        });
        return story;
    }

    [Fact]
    public void SkipShowsProgressAndLoadsTheNextScene()
    {
        StoryManager story = Story();
        // Skip hides itself and shows the progress icon at once. The load follows a frame later.
        story.SkipButton.onClick.Invoke();
        Assert.Equal((false, true), (story.SkipButton.gameObject.activeSelf, story.ProgressIcon.activeSelf));
        Engine.RunFrames(1);
        Assert.Equal("scenes/levels/level-4", SceneManager.GetActiveScene().path);
    }

    [Fact]
    public void LastSlideGoesOnFiveSecondsLater()
    {
        // After the last slide the next scene loads between 4.9 and 5.1 s later.
        Story().OnLastSlide();
        Seconds(4.9f);
        Assert.Equal("scenes/stories/story-single", SceneManager.GetActiveScene().path);
        Seconds(0.2f);
        Assert.Equal("scenes/levels/level-4", SceneManager.GetActiveScene().path);
    }
}

public class TutorTests : GameTest
{
    TutorManager tutor;

    /// <summary>
    /// Shared with DeathTests. The phase_N_p objects mark where phases 0, 3 and 5 start.
    /// </summary>
    internal static TutorManager Build()
    {
        var tutor = Add<TutorManager>("Tutor");
        tutor.TutorText = Add<Text>("TutorText").gameObject;
        tutor.ArrowLeft = Add<Image>("ArrowLeft").gameObject;
        tutor.ArrowRight = Add<Image>("ArrowRight").gameObject;
        tutor.ArrowUp = Add<Image>("ArrowUp").gameObject;
        tutor.UnvisibleWall = new GameObject("Wall");
        new GameObject("phase_0_p").transform.position = new Vector2(1f, 2f);
        new GameObject("phase_3_p").transform.position = new Vector2(30f, 2f);
        new GameObject("phase_5_p").transform.position = new Vector2(50f, 2f);
        return tutor;
    }

    /// <summary>
    /// The phase is set before loading so the tutor resumes from it.
    /// </summary>
    void Load(int phase)
    {
        GameGlobal.instance.TutorPhase = phase;
        LoadScene("scenes/Tutorial", 30, () => tutor = Build());
    }

    string Typed => tutor.TutorText.GetComponent<Text>().text;
    float Wall => tutor.UnvisibleWall.transform.position.x;
    static string Says(string key) => Lang.instance.t[key];
    static float Alpha(GameObject arrow) => arrow.GetComponent<Image>().color.a;

    [Fact]
    public void FirstPhasesTypeBlinkArrowsAndOpenTheWall()
    {
        Load(0);
        Seconds(4.1f);
        Assert.Equal(Says("tutor_phase_1"), Typed);
        Seconds(1.5f);
        // In phase 1 the right arrow blinks first while the left one stays solid, and after 4 more
        // seconds the two swap.
        Assert.Equal((true, 1f), (Alpha(tutor.ArrowRight) < 1f, Alpha(tutor.ArrowLeft)));
        Seconds(4f);
        Assert.Equal((1f, true), (Alpha(tutor.ArrowRight), Alpha(tutor.ArrowLeft) < 1f));
        Seconds(4.5f);
        Assert.Equal(Says("tutor_phase_1_end"), Typed);
        Seconds(7.1f);
        Assert.Equal((Says("tutor_phase_2"), true), (Typed, Alpha(tutor.ArrowUp) < 1f));
        Seconds(4f);
        // By this point phase 3 is reached and the invisible wall is at x = 0.
        Assert.Equal((3, 0f), (GameGlobal.instance.TutorPhase, Wall));
        Seconds(6.1f);
        // Phase 3's text appears and the wall moves to x = 10. The start position is now
        // phase_3_p.
        Assert.Equal((Says("tutor_phase_3"), 10f), (Typed, Wall));
        Assert.Equal(new Vector3(30f, 2f, 0f).ToString(), tutor.GetStartPosition().ToString());
    }

    [Fact]
    public void LaterPhasesTypeTheirTextsAndMoveTheWall()
    {
        // Loading at phase 4 places the wall at x = 10 straight away.
        Load(4);
        Assert.Equal(10f, Wall);
        tutor.LoadPhase_4();
        Seconds(6.1f);
        Assert.Equal(Says("tutor_phase_4"), Typed);
        Seconds(2f);
        // The phase 4 text is cleared 2 s after it is typed.
        Assert.Equal("", Typed);
        Seconds(7f);
        // Phase 4_1 moves the wall to x = 50.
        Assert.Equal((Says("tutor_phase_4_1"), 50f), (Typed, Wall));
        tutor.LoadPhase_5();
        Seconds(3.1f);
        Assert.Equal((Says("tutor_phase_5"), 5), (Typed, GameGlobal.instance.TutorPhase));
        tutor.LoadPhase_6();
        Seconds(2.1f);
        Assert.Equal(Says("tutor_phase_6"), Typed);
    }

    [Fact]
    public void ReloadResumesAtTheKeptPhase()
    {
        // Resuming at phase 5 puts the wall at x = 50 and starts from phase_5_p.
        Load(5);
        Assert.Equal(50f, Wall);
        Assert.Equal(new Vector3(50f, 2f, 0f).ToString(), tutor.GetStartPosition().ToString());
        // A reload at phase 3 types phase 3's text again and moves the wall back to x = 10.
        Load(3);
        Seconds(6.1f);
        Assert.Equal((Says("tutor_phase_3"), 10f), (Typed, Wall));
    }
}
