/*
 * Loops background music on one AudioSource and picks the clip from the scene that was just
 * loaded: scenes whose name contains ARGameMode get the in-game clip, and all others get the menu
 * clip. The useMusic preference gates starting playback and, every frame, whether the source is
 * enabled.
 */
using Dallatix;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class BackgroundSoundManager : Singleton<BackgroundSoundManager>
{
    private AudioClip inGameMusic;
    private AudioClip menuMusic;
    public AudioClip currentMusic;

    private AudioSource audioSource;

    void Awake()
    {
        if (!GetComponent<AudioSource>()) { gameObject.AddComponent<AudioSource>(); }

        audioSource = GetComponent<AudioSource>();
        audioSource.loop = true;

        inGameMusic = Resources.Load("Audio/Children_Play") as AudioClip;
        menuMusic = Resources.Load("Audio/Commercial_Ambient") as AudioClip;

        currentMusic = menuMusic;
    }

    private void OnEnable()
    {
        SceneManager.sceneLoaded += OnLevelFinishedLoading;
    }

    void OnDisable()
    {
        SceneManager.sceneLoaded -= OnLevelFinishedLoading;
    }

    void OnLevelFinishedLoading(Scene scene, LoadSceneMode mode)
    {
        print("currentMusic.name :: " + currentMusic.name);
        if (scene.name.Contains("ARGameMode"))
        {
            currentMusic = inGameMusic;
            PlayBackgroundMusic();
        }
        else
        {
            // Menu scenes restart the music only when switching away from the in-game clip, so
            // moving between menu scenes keeps the menu clip playing without a restart.
            if (currentMusic != menuMusic)
            {
                currentMusic = menuMusic;
                PlayBackgroundMusic();
            }
        }
        
    }

    public void StartBackgroundSoundManager()
    {
        audioSource = GetComponent<AudioSource>();
        audioSource.volume = 1.0f;
        PlayBackgroundMusic();
    }

    public void PlayBackgroundMusic()
    {
        // Plays only when useMusic is exactly 1; a missing key reads as 0.
        if (PlayerPrefs.GetInt("useMusic") == 1)
        {
            if (audioSource.clip != currentMusic)
                audioSource.clip = currentMusic;

            audioSource.Play();
        }
    }

    void Update()
    {
        if (audioSource != null)
        {
            // Any nonzero value enables the source here, while 0 disables it each frame.
            audioSource.enabled = (PlayerPrefs.GetInt("useMusic") == 0 ? false : true);
        }
    }

    public void StopMusic()
    {
        audioSource.Pause();
    }
}
