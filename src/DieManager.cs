/*
 * Watches the player's death flag each frame and decides how the level restarts. It can reload at
 * once, offer a rewarded ad to keep the checkpoint, or restart from the beginning with an
 * occasional interstitial. State that must outlive a reload lives in GameGlobal.instance, where a
 * LastCheckPointPosition of Vector2.zero means there is no checkpoint. Each path ends in
 * LoadSceneWithDelay, which reloads the active scene and can clear the checkpoint first.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class DieManager : MonoBehaviour
{
    public AdManager AdManager;
    public GameObject DieMenu;
    public TutorManager TutorManager;

    private GochaController _gochaController;
    private Button _dieMenuButton;
    private Text _dieMenuText;
    private bool _alreadyDie;

    private void Awake()
    {
        _gochaController = GameObject.Find("Gocha").GetComponent<GochaController>();
        _dieMenuButton = DieMenu.GetComponentInChildren<Button>();
        _dieMenuText = DieMenu.GetComponentInChildren<Text>();

        _dieMenuButton.gameObject.SetActive(true);

        // Set in Awake so AdManager's Start sees these values; a reward ad is loaded only when a
        // checkpoint exists.
        AdManager.RewardCallback = RewardCallback;
        AdManager.IsAdmobShow = true;
        AdManager.IsRewardShow = GameGlobal.instance.LastCheckPointPosition != Vector2.zero;
    }

    private void Update()
    {
        if (_gochaController.die && !_alreadyDie)
        {
            var index = SceneManager.GetActiveScene().buildIndex;

            if (index == 30)
            {
                GameGlobal.instance.LastCheckPointPosition = TutorManager.GetStartPosition();
                StartCoroutine(LoadSceneWithDelay(.5f, false));

                return;
            }

            if (GameGlobal.instance.IsPro || GameGlobal.instance.currentLevel == 1)
            {
                StartCoroutine(LoadSceneWithDelay(.5f, false));

                return;
            }

            // Set only after the early returns, so the menu or restart path below runs once per
            // death.
            _alreadyDie = true;

            if (GameGlobal.instance.LastCheckPointPosition != Vector2.zero)
            {
                ActiveDieMenu();
            }
            else
            {
                StartLevelFromBegin();
            }
        }
    }

    private void ActiveDieMenu()
    {
        // Offline, the checkpoint is cleared; at levels up to 3 the scene reloads keeping it;
        // above 3 the menu gives 3 seconds to accept an ad before the checkpoint is cleared.
        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            if (GameGlobal.instance.currentLevel > 3)
            {
                DieMenu.SetActive(true);

                // Pauses play, while the realtime wait in LoadSceneWithDelay still counts down.
                Time.timeScale = 0;
                _dieMenuButton.onClick.AddListener(OnPlayPressed);

                StartCoroutine(LoadSceneWithDelay(3, true));
            }
            else
            {
                StartCoroutine(LoadSceneWithDelay(0.1f, false));
            }
        }
        else
        {
            StartCoroutine(LoadSceneWithDelay(0.1f, true));
        }
    }

    private void OnPlayPressed()
    {
        _dieMenuButton.gameObject.SetActive(false);
        _dieMenuText.text = Lang.instance.t["loading_ad"];

        _dieMenuText.fontSize = 25;
        _dieMenuText.rectTransform.anchoredPosition = Vector2.zero;

        // Cancels the 3 second reload that would clear the checkpoint. The 6 second reload then
        // keeps it unless RewardCallback(false) zeroes it first, for example when an ad closes
        // without a reward.
        StopAllCoroutines();

        StartCoroutine(LoadSceneWithDelay(6f, false));

        AdManager.ShowReward();
    }

    public void RewardCallback(bool rewarded)
    {
        if (!rewarded)
        {
            GameGlobal.instance.LastCheckPointPosition = Vector2.zero;
        }

        GameGlobal.instance.AdMobShow = !GameGlobal.instance.AdMobShow;
    }

    private IEnumerator LoadSceneWithDelay(float seconds, bool nullCheckpoint)
    {
        yield return new WaitForSecondsRealtime(seconds);

        if(nullCheckpoint)
        {
            GameGlobal.instance.LastCheckPointPosition = Vector2.zero;
        }

        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
    }

    private void StartLevelFromBegin()
    {
        if(GameGlobal.instance.ShowBeginAd && GameGlobal.instance.currentLevel > 1)
        {
            AdManager.ShowInterstitial();
            GameGlobal.instance.AdMobShow = !GameGlobal.instance.AdMobShow;
        }

        // Alternates on every restart from the beginning, so above level 1 an interstitial is
        // tried every second time.
        GameGlobal.instance.ShowBeginAd = !GameGlobal.instance.ShowBeginAd;

        StartCoroutine(LoadSceneWithDelay(.5f, true));
    }
}
