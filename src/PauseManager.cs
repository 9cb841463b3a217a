/*
 * Toggles a pause overlay from UI buttons, freezing game time through timeScale and pausing the
 * music and background sources. Effect sounds such as the click still play.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class PauseManager : MonoBehaviour {
	public GameObject pauseMenu;

	public void Pause() {
		if (pauseMenu.activeInHierarchy == true) {
			pauseMenu.SetActive(false);
			Time.timeScale = 1f;

			SoundManager.instance.musicSource.Play ();
			SoundManager.instance.BackgroundSource.Play ();
		} else {
			pauseMenu.SetActive(true);
			Time.timeScale = 0f;
			SoundManager.instance.musicSource.Pause ();
			SoundManager.instance.BackgroundSource.Pause ();
		}
	}

    public void onPlayPressed()
    {
		SoundManager.instance.playEfx ("click");
		Pause();
    }

    public void onExitPressed()
    {
		SoundManager.instance.playEfx ("click");

        // timeScale may still be 0 here; GameGlobal's scene-load handler sets it back to 1.
        SceneManager.LoadScene("scenes/SelectLevel");
    }
}
