/*
 * Plays music and sounds through four audio sources held by one object that survives scene loads;
 * GameGlobal creates it after loading the save. On each scene load it looks up a theme name by
 * build index and plays it as music. For indices 5 to 19 it also loops a sound file of the same
 * name as background. Volumes come from the saved 0–100 settings.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;

public class SoundManager : MonoBehaviour
{
    public AudioSource efxSource;
    public AudioSource musicSource;
    public AudioSource GochaSource;
    public AudioSource BackgroundSource;
    public string prevMusicClipName;

    public static SoundManager instance = null;

    void Awake()
    {
        // Only the first instance registers the scene handler and sets volumes; duplicates are
        // destroyed before reaching that code.
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(this.gameObject);
        }
        else
        {
            Destroy(gameObject);
            return;
        }

        // Keys are scene build indices 0 to 30, and the handler's lookup needs an entry for every
        // scene that gets loaded.
        Dictionary<int, string> musicPerScenes = new Dictionary<int, string>
        {
            { 0, "main" },
            { 1, "main" },
            { 2, "main" },
            { 3, "main" },
            { 4, "main" },
            { 5, "mountains" },
            { 6, "mountains" },
            { 7, "mountains" },
            { 8, "beach" },
            { 9, "beach" },
            { 10, "beach" },
            { 11, "forest" },
            { 12, "forest" },
            { 13, "forest" },
            { 14, "farm" },
            { 15, "farm" },
            { 16, "farm" },
            { 17, "city" },
            { 18, "city" },
            { 19, "city" },
            { 20, "mountains" },
            { 21, "mountains" },
            { 22, "mountains" },
            { 23, "main" },
            { 24, "main" },
            { 25, "main" },
            { 26, "main" },
            { 27, "main" },
            { 28, "main" },
            { 29, "main" },
            { 30, "main" }
        };

        SceneManager.sceneLoaded += delegate (Scene scene, LoadSceneMode mode)
        {
            playMusic(musicPerScenes[scene.buildIndex]);

            // Indices 5 to 19 cover the themed areas; any other scene stops the background sound
            // left from the previous scene.
            if(scene.buildIndex >= 5 && scene.buildIndex <= 19)
            {
                PlayBackground(musicPerScenes[scene.buildIndex]);
            } else {
                BackgroundSource.Stop();
            }
        };

        SetVolumes();
    }

    public void SetVolumes() {
        // Settings range 0–100 and AudioSource volume 0–1, so 90 becomes 0.9. Effects, gocha and
        // background share audioVolume.
        musicSource.volume = GameGlobal.instance.musicVolume / 100;
        efxSource.volume = GameGlobal.instance.audioVolume / 100;
        GochaSource.volume = GameGlobal.instance.audioVolume / 100;
        BackgroundSource.volume = GameGlobal.instance.audioVolume / 100;
    }

    public void playMusic(string clipName)
    {
        // Asking for the clip already set does not restart it, so scenes with the same theme keep
        // the music going; the music only resumes if it was stopped, for example after a pause.
        if (prevMusicClipName != clipName)
        {
            AudioClip effect = Resources.Load("music/" + clipName, typeof(AudioClip)) as AudioClip;
            musicSource.clip = effect;
            musicSource.Play();
        }
        else if (!musicSource.isPlaying)
        {
            musicSource.Play();
        }

        prevMusicClipName = clipName;
    }

    public void playEfx(string name) {
        // A new effect is dropped while another is playing, unless it is one of the four listed
        // names, which cut in over the current one.
        if (!efxSource.isPlaying || name == "lezginka" || name == "shot" || name == "click" || name == "eat") {
            AudioClip effect = Resources.Load("sounds/" + name, typeof(AudioClip)) as AudioClip;
            efxSource.clip = effect;
            efxSource.Play();
        }
    }

    /// <summary>
    /// Always replaces whatever the gocha source is playing.
    /// </summary>
    public void PlayGocha(string clipName) {
        AudioClip effect = Resources.Load("sounds/" + clipName, typeof(AudioClip)) as AudioClip;
        GochaSource.clip = effect;
        GochaSource.Play();
    }

    public void PlayBackground(string soundName)
    {
        AudioClip effect = Resources.Load("sounds/" + soundName, typeof(AudioClip)) as AudioClip;
        BackgroundSource.clip = effect;
        BackgroundSource.Play();
    }
}
