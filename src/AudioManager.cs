/*
 * Plays short sound effects from one AudioSource that Awake adds and that survives scene loads.
 * Awake loads five clips from Resources into a dictionary keyed by SFXTypes. Every public Play
 * method funnels into PlaySFX, which checks the useSound preference and the dictionary before
 * calling PlayOneShot, so several effects can overlap on the same source.
 */
using Dallatix;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(AudioSource))]
public class AudioManager : Singleton<AudioManager>
{
    private AudioSource audioSFX;
    /// <summary>
    /// Inclusive range of enum values loaded in Awake; it must match the SFXTypes numbers, since
    /// each i is cast to SFXTypes and also forms the file name.
    /// </summary>
    private int sfxStartID = 1, sfxEndID = 5;

    public enum SFXTypes
    {
        GetCrystal = 1,
        WinningAnimation = 2,
        CollabReadyGo = 3,
        ClickCommand = 4,
        ReleaseCommand = 5
    }
    private Dictionary<SFXTypes, AudioClip> audioClips = new Dictionary<SFXTypes, AudioClip>();

    private void Awake()
    {
        // The field is unset on the first Awake, so this block runs then; the source added here is
        // separate from the one RequireComponent guarantees.
        if (audioSFX == null)
        {
            audioSFX = gameObject.AddComponent<AudioSource>() as AudioSource;
            audioSFX.volume = 0.65f;



            //To load all SFX on begin
            for (int i = sfxStartID; i <= sfxEndID; ++i)
            {
                // For i = 3 this loads Audio/SFX03 (two-digit format); a missing asset gives null
                // but the key is still stored, so the count logged below is always 5.
                AudioClip audioClip = Resources.Load("Audio/SFX" + i.ToString("00")) as AudioClip;
                audioClips[(SFXTypes)i] = audioClip;
            }
            LogableMonoBahaviour.CPLOG_Normal("Total " + audioClips.Count + " audio clips are loaded", Log.Category.Sound);


        }
        GameObject.DontDestroyOnLoad(this.gameObject);

    }

    /// <summary>
    /// Play SFX of the assigned SFXType.
    /// </summary>
    /// <param name="type"></param>
    public void PlaySFX(SFXTypes type)
    {
        // PlayerPrefs.GetInt returns 0 for a missing key, so effects stay silent until useSound is
        // saved as nonzero.
        if (PlayerPrefs.GetInt("useSound") == 0) return;

        if (!audioClips.ContainsKey(type))
        {
            LogableMonoBahaviour.CPLOG_Normal("Sound effect is not existing, id = " + type, Log.Category.General);
            return;
        }
        audioSFX.PlayOneShot(audioClips[type]);
    }

    #region SFX functions 

    /// <summary>
    /// Play the Get cystal sound effect. 
    /// </summary>
    public void PlayGetCrystalSound()
    {
        PlaySFX(SFXTypes.GetCrystal);
    }

    /// <summary>
    /// Play the "Winning Animation" sound effect. 
    /// </summary>
    public void PlayWinningAnimation()
    {
        PlaySFX(SFXTypes.WinningAnimation);
    }

    /// <summary>
    /// Play the "COLLAB READY GO" sound effect. 
    /// </summary>
    public void PlayReadyGo()
    {
        PlaySFX(SFXTypes.CollabReadyGo);
    }

    /// <summary>
    /// Play the "ClickCommand" sound effect. 
    /// </summary>
    public void PlayClickCommand()
    {
        PlaySFX(SFXTypes.ClickCommand);
    }

    /// <summary>
    /// Play the "ReleaseCommand" sound effect. 
    /// </summary>
    public void PlayReleaseCommand()
    {
        PlaySFX(SFXTypes.ReleaseCommand);
    }

    /// <summary>
    /// Stop the sound effects that are playing.
    /// </summary>
    public void stopOpeningAnim()
    {
        audioSFX.Stop();
    }

    public void WakeUp() { }

    /// <summary>
    /// Only for General scene usage.
    /// </summary>
    public void PlayGeneralConfirmSFX()
    {
        PlayClickCommand();
    }

    /// <summary>
    /// Only for General scene usage.
    /// </summary>
    public void PlayGeneralReleaseDragSFX()
    {
        PlayReleaseCommand();
    }

    #endregion
}
