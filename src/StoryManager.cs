/*
 * Loads the scene ToScene from the scenes folder when the skip button is pressed or five seconds
 * after OnLastSlide fires. While the scene loads asynchronously, the button is hidden and the
 * progress icon is shown.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class StoryManager : MonoBehaviour
{

    public Button SkipButton;
    public GameObject ProgressIcon;
    public string ToScene;

    private void Awake()
    {
        // Skip and the auto-advance from OnLastSlide both route through GoToScene, which cancels
        // a pending auto-advance.
        SkipButton.onClick.AddListener(GoToScene);    
    }

    void GoToScene()
    {
        // Cancelling first stops the pending five-second call from starting a second load when
        // Skip is pressed during the wait.
        CancelInvoke("GoToScene");
        SkipButton.gameObject.SetActive(false);
        ProgressIcon.SetActive(true);
        StartCoroutine(LoadSceneAsync());
    }

    IEnumerator LoadSceneAsync()
    {
        AsyncOperation operation = SceneManager.LoadSceneAsync("scenes/" + ToScene);

        while (!operation.isDone)
        {
            yield return null;
        }
    }

    //event
    public void OnLastSlide()
    {
        Invoke("GoToScene", 5f);
    }
}
