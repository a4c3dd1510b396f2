/*
 * Plays background music through one AudioSource: a loader clip when the component starts, the
 * menu clip after loading or when a race ends, and a random game clip when a race starts. The
 * static methods use the single instance set in Awake, so that Awake must have run first. Every
 * play request cancels running coroutines before the new clip starts, and the volume field is
 * reapplied to the source on each play.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class MusicManager : MonoBehaviourExt
{
    //==============================================================================
    // Public
    //==============================================================================

    public AudioSource source;

    public SoundsManager.SoundEffectOnce loaderCompleted;

    public AudioClip loader;
    public AudioClip menu;
    public AudioClip[] game;

    //==============================================================================
    // Private
    //==============================================================================

    float volume;

    static MusicManager instance;

    //==============================================================================
    // Implementation
    //==============================================================================

    public void Awake()
    {
        instance = this;
    }

    public void Start()
    {
        // The stored music volume is applied first and replaced with zero when music is off.
        // Settings itself is not changed.
        SetVolume(Settings.GetMusicVolume());
		
        if(!Settings.IsMusicOn())
        {
            SetVolume(0);
        }

        OnStart();
    }

    public void OnEnable()
    {
        RaceController.onStart += OnStartRace;
        RaceController.onEnd += OnEndRace;
    }

    public void OnDisable()
    {
        RaceController.onStart -= OnStartRace;
        RaceController.onEnd -= OnEndRace;
    }

    public static float GetVolume()
    {
        return instance.volume;
    }

    public static void SetVolume(float volume)
    {
        instance.volume = volume;
        instance.source.volume = volume;
    }

    void OnStart()
    {
        PlayLoader();
    }

    void OnEndRace()
    {
        PlayMenu();
    }

    void OnStartRace()
    {
        PlayGame();
    }

    //==============================================================================
    // Statics
    //==============================================================================

    public static void PlayLoaderCompleted()
    {
        SoundsManager.PlaySound(instance.loaderCompleted);
        PlayMenu();
    }

    public static void PlayLoader()
    {
        instance.PlayMusic_INTERNAL(instance.loader);
    }

    public static void PlayMenu()
    {
        instance.PlayMusic_INTERNAL(instance.menu);
    }

    public static void PlayGame()
    {
        // Random.Range with integers excludes the upper bound, so with three clips the index is 0,
        // 1 or 2.
        instance.PlayMusic_INTERNAL(instance.game[UnityEngine.Random.Range(0, instance.game.Length)]);
    }

    void PlayMusic_INTERNAL(AudioClip clip, System.Action onCompleted = null)
    {
        // Stopping coroutines cancels any earlier wait for a clip to finish, so that clip's
        // completion callback never runs once another clip replaces it.
        StopAllCoroutines();
        StartCoroutine(PlayMusic_INTERNAL_YIELD(clip, onCompleted));
    }

    IEnumerator PlayMusic_INTERNAL_YIELD(AudioClip clip, System.Action onCompleted)
    {
        source.clip = clip;
        // Without a completion callback the clip loops. With one, it plays once and the coroutine
        // polls isPlaying each frame before invoking the callback.
        source.loop = onCompleted == null;
        source.volume = GetVolume();
        source.Play();

        if(onCompleted != null)
        {
            while(source.isPlaying == true)
            {
                yield return false;
            }

            if(onCompleted != null)
            {
                onCompleted();
            }
        }
    }
}
