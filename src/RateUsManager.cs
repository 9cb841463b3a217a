/*
 * Shows a rating prompt that freezes game time. Both buttons move on to the next level and
 * unfreeze it; only the OK button opens the store page and saves RatedUs.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class RateUsManager : MonoBehaviour
{
    public Button OkButton;
    public Button RemindButton;

    private string _androidHref = "https://play.google.com/store/apps/details?id=YOUR_ANDROID_PACKAGE_ID";
    private string _iosHref = "itms-apps://itunes.apple.com/app/idYOUR_IOS_APP_ID";

    private string _href;

    // Use this for initialization
    void Start()
    {
        // iPhone gets the iOS store link; every other platform, desktop included, gets the Android
        // one.
        _href = Application.platform == RuntimePlatform.IPhonePlayer ? _iosHref : _androidHref;
        gameObject.GetComponent<Canvas>().worldCamera = Camera.main;
        Time.timeScale = 0f;

        OkButton.onClick.AddListener(() => {
            Application.OpenURL(_href);
            GameGlobal.instance.RatedUs = true;
            GameGlobal.instance.Save();
            GameGlobal.instance.toNextLevel();
            Time.timeScale = 1f;
        });

        RemindButton.onClick.AddListener(() => {
            GameGlobal.instance.toNextLevel();
            Time.timeScale = 1f;
        });
    }
}
