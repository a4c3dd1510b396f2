/*
 * Plays game and menu sound effects. One-shot clips go through a shared source at the global sound
 * volume, while each looping effect owns an AudioSource and steps through start, repeat and end
 * clips. Race, nitro, crash, spawn, police and rail events set flags and trigger start or end
 * clips. Update then requests the repeat clip every frame for each active flag, and
 * SoundEffect.Play ignores that request while a clip is still playing, so a loop begins once its
 * start clip finishes. Static methods use the instance set in Awake.
 */
using UnityEngine;
using System;

public class SoundsManager : MonoBehaviourExt
{
    //==============================================================================
    // Public
    //==============================================================================

    public AudioSource oneShotSource;
    /// <summary>
    /// Pause mutes only these sources and Resume unmutes them. The one-shot source and the effects'
    /// own sources are affected only if they are also listed here.
    /// </summary>
    public AudioSource[] sources;

    //menu
    public SoundEffectOnce menuClick;

    public SoundEffectOnce menuStartRace;

    /// <summary>
    /// One effect covers both currencies: gains play its start clip and spending plays its end
    /// clip.
    /// </summary>
    public SoundEffect menuResourcesChanged;

    public SoundEffectOnce menuGarageOpened;
    public SoundEffectOnce menuChangeCar;
    public SoundEffectOnce menuChangeCarColor;
    public SoundEffectOnce menuChangeCarDisks;
    public SoundEffectOnce menuChangeCarVinyl;
    public SoundEffectOnce menuChangeCarNeon;

    public AudioSource carViewSource;

    //common
    public SoundEffect rewindSound;
    public SoundEffectOnce vsSound;

    public SoundEffectOnce missionSuccessSound;

    public SoundEffectOnce timeBoostSound;
    public SoundEffectOnce nitroBoostSound;

    //player
    public SoundEffect playerCarWheelSlide;
    public SoundEffectOnce sparksSound;
    public SoundEffectOnce playerCarCrash;
    public SoundEffect playerCarNitro;
    public SoundEffect railSide;
    public SoundEffect playerCarEngineNormal;
    public SoundEffect playerCarEngineHigh;
    
    //police
    public SoundEffect policeCar;
    public SoundEffect policeHelicopter;

    //==============================================================================
    // Private
    //==============================================================================

    bool railStarted;
    bool nitroStarted;
    bool carStarted;
    bool carCrashed;
    bool policeCarStarted;
    bool policeHelicopterStarted;

    /// <summary>
    /// This is the global sound volume, 0 when sound is off, and SoundEffect scales its per-clip
    /// volumes by it.
    /// </summary>
    float volume;

    static SoundsManager instance;

    //==============================================================================
    // Statics
    //==============================================================================

    public static void PlayMenuClick()
    {
        PlaySound(instance.menuClick);
    }

    public static void PlayMenuStartRace()
    {
        PlaySound(instance.menuStartRace);
    }

    public static void PlayMenuCashGot()
    {
        instance.menuResourcesChanged.Stop();
        instance.menuResourcesChanged.Play(PlayType.Start);
    }
    
    public static void PlayMenuGoldGot()
    {
        instance.menuResourcesChanged.Stop();
        instance.menuResourcesChanged.Play(PlayType.Start);
    }

    public static void PlayMenuCashSpent()
    {
        instance.menuResourcesChanged.Stop();
        instance.menuResourcesChanged.Play(PlayType.End);
    }
    
    public static void PlayMenuGoldSpent()
    {
        instance.menuResourcesChanged.Stop();
        instance.menuResourcesChanged.Play(PlayType.End);
    }

    public static void PlayMenuGarageOpened()
    {
        PlaySound(instance.menuGarageOpened);
    }

    public static void PlayMenuChangeCar()
    {
        PlaySound(instance.menuChangeCar);
    }

    public static void PlayMenuChangeCarColor()
    {
        PlaySound(instance.menuChangeCarColor);
    }

    public static void PlayMenuChangeCarDisks()
    {
        PlaySound(instance.menuChangeCarDisks);
    }

    public static void PlayMenuChangeCarVinyl()
    {
        PlaySound(instance.menuChangeCarVinyl);
    }

    public static void PlayMenuChangeCarNeon()
    {
        PlaySound(instance.menuChangeCarNeon);
    }

    public static void PlayRewindSound()
    {
        // Requests the repeat clip directly. The request is skipped while the effect's source is
        // still playing, and a missing repeat clip stops the source.
        instance.rewindSound.Play(PlayType.Repeat);
    }

    public static void StopRewindSound()
    {
        instance.rewindSound.Stop();
    }

    public void OnEnable()
    {
        // Race events map onto Pause, Resume, Reset and End. Start and restart both go to Reset,
        // so every new run clears the loop flags.
        RaceController.onPause += Pause;
        RaceController.onResume += Resume;
        RaceController.onStart += Reset;
        RaceController.onRestart += Reset;
        RaceController.onEnd += End;

        Nitro.onStart += OnNitroStart;
        Nitro.onEnd += OnNitroEnd;

        // GlobalEvents handlers are registered with this component as owner, and OnDisable removes
        // them by delegate.
        GlobalEvents.OnCarHit.Register(this, OnCarHit);
        GlobalEvents.OnMirrorHit.Register(this, OnCarMirrors);
        GlobalEvents.OnPlayerCarSpawn.Register(this, OnCarSpawn);
        GlobalEvents.OnPlayerCarCrash.Register(this, OnCrash);

        GlobalEvents.OnPoliceEntitySpawn.Register(this, OnPoliceStart);
        GlobalEvents.OnPoliceEntityEvade.Register(this, OnPoliceEnd);

        GlobalEvents.OnRailBegin.Register(this, OnRailStart);
        GlobalEvents.OnRailEnd.Register(this, OnRailEnd);
    }

    public void OnDisable()
    {
        RaceController.onPause -= Pause;
        RaceController.onResume -= Resume;
        RaceController.onStart -= Reset;
        RaceController.onRestart -= Reset;
        RaceController.onEnd -= End;

        Nitro.onStart -= OnNitroStart;
        Nitro.onEnd -= OnNitroEnd;
        
        GlobalEvents.OnCarHit.Unregister(OnCarHit);
        GlobalEvents.OnMirrorHit.Unregister(OnCarMirrors);
        GlobalEvents.OnPlayerCarSpawn.Unregister(OnCarSpawn);
        GlobalEvents.OnPlayerCarCrash.Unregister(OnCrash);

        GlobalEvents.OnPoliceEntitySpawn.Unregister(OnPoliceStart);
        GlobalEvents.OnPoliceEntityEvade.Unregister(OnPoliceEnd);

        GlobalEvents.OnRailBegin.Unregister(OnRailStart);
        GlobalEvents.OnRailEnd.Unregister(OnRailEnd);
    }

    public void Pause()
    {
        foreach(var source in sources)
        {
            source.mute = true;
        }
    }

    public void Resume()
    {
        foreach(var source in sources)
        {
            source.mute = false;
        }

        // Calling Start again rereads the sound volume and the on/off setting, so changes made
        // while paused apply to later sounds.
        Start();
    }

    public void Reset()
    {
        // Reset only clears the paused flags of these effects. Just the high engine and police
        // effects are stopped here; the nitro, rail and normal engine sources are not, and
        // afterwards Start reapplies the volume settings.
        playerCarNitro.Reset();
        railSide.Reset();
        playerCarEngineNormal.Reset();
        playerCarEngineHigh.Reset();
        policeCar.Reset();
        policeHelicopter.Reset();

        playerCarEngineHigh.Stop();
        policeCar.Stop();
        policeHelicopter.Stop();

        railStarted = false;
        nitroStarted = false;
        carCrashed = false;
        policeCarStarted = false;
        policeHelicopterStarted = false;

        Start();
    }

    public void End()
    {
        // End stops every looping effect and clears all flags, including carStarted, so Update
        // requests no loops until the next spawn or event.
        playerCarNitro.Stop();
        railSide.Stop();
        playerCarEngineNormal.Stop();
        playerCarEngineHigh.Stop();
        policeCar.Stop();
        policeHelicopter.Stop();

        railStarted = false;
        nitroStarted = false;
        carStarted = false;
        carCrashed = false;
        policeCarStarted = false;
        policeHelicopterStarted = false;
    }

    public void OnCarHit(Car car)
    {
        PlaySparksSound();
    }

    public void OnCarMirrors(Car car, bool state)
    {
        PlaySparksSound();
    }

    //==============================================================================
    // Statics
    //==============================================================================

    public static AudioSource GetCarViewSource()
    {
        // Returns null when no manager has been created yet, unlike the other statics, which need
        // the instance.
        if(instance == null)
        {
            return null;
        }   

        return instance.carViewSource;
    }

    public static void PlayTimeBoost()
    {
        PlaySound(instance.timeBoostSound);
    }

    public static void PlayNitroBoost()
    {
        PlaySound(instance.nitroBoostSound);
    }

    public static void PlayMissionSuccessSound()
    {
        PlaySound(instance.missionSuccessSound);
    }

    public static void PlayVSSound()
    {
        PlaySound(instance.vsSound);
    }

    public static void PlaySparksSound()
    {
        PlaySound(instance.sparksSound);
    }

    void OnRailStart(Rail rail)
    {
        railStarted = true;
        railSide.Play(PlayType.Start);
    }

    void OnRailEnd(Rail rail)
    {
        railStarted = false;
        railSide.Play(PlayType.End);
    }

    void OnPoliceStart(PoliceController.IPoliceEntity entity)
    {
        // If the start clip is missing, the source is stopped and the following Repeat call starts
        // the loop at once. Otherwise the Repeat call is dropped while the start clip plays, and
        // the flag lets Update start the loop later.
        if(entity is PoliceCar)
        {
            policeCar.Play(PlayType.Start);
            policeCar.Play(PlayType.Repeat);
            policeCarStarted = true;
        }

        if(entity is PoliceHelicopter)
        {
            policeHelicopter.Play(PlayType.Start);
            policeHelicopter.Play(PlayType.Repeat);
            policeHelicopterStarted = true;
        }
    }

    void OnPoliceEnd(PoliceController.IPoliceEntity entity)
    {
        // An entity that is neither a police car nor a helicopter matches no branch, both here and
        // on spawn, and changes nothing.
        if(entity is PoliceCar)
        {
            policeCar.Stop();
            policeCarStarted = false;
        }

        if(entity is PoliceHelicopter)
        {
            policeHelicopter.Stop();
            policeHelicopterStarted = false;
        }
    }

    public static void PlayWheelSoundStart()
    {
        instance.playerCarWheelSlide.Play(PlayType.Start);
    }

    public static void PlayWheelSoundRepeat()
    {
        instance.playerCarWheelSlide.Play(PlayType.Repeat);
    }

    public static void PlayWheelSoundEnd()
    {
        instance.playerCarWheelSlide.Play(PlayType.End);
    }

    void OnNitroStart()
    {
        // The flag makes Update ask for the nitro loop each frame. OnNitroEnd clears it before
        // playing the end clip.
        nitroStarted = true;
        playerCarNitro.Play(PlayType.Start);
    }

    void OnNitroEnd()
    {
        nitroStarted = false;
        playerCarNitro.Play(PlayType.End);
    }

    void OnCrash(Car car)
    {
        // A crash swaps the normal engine for the high engine effect and sets carCrashed. That
        // flag keeps the high loop going through Update until the next spawn.
        PlaySound(playerCarCrash);
        playerCarEngineNormal.Stop();
        playerCarEngineHigh.Play(PlayType.Start);
        playerCarEngineHigh.Play(PlayType.Repeat);
        carCrashed = true;
    }

    void OnCarSpawn(Car car)
    {
        // A spawn stops the high engine, starts the normal engine and clears carCrashed, so Update
        // switches back to the normal loop.
        playerCarEngineHigh.Stop();
        playerCarEngineNormal.Play(PlayType.Start);
        carStarted = true;
        carCrashed = false;
    }

    public void Update()
    {
        if(carStarted == true)
        {
            playerCarEngineNormal.Play(PlayType.Repeat);
        }

        if(railStarted == true)
        {
            railSide.Play(PlayType.Repeat);
        }

        if(nitroStarted == true)
        {
            playerCarNitro.Play(PlayType.Repeat);
        }

        // the loops after their start clips
        if(carCrashed == true)
        {
            playerCarEngineHigh.Play(PlayType.Repeat);
        }

        if(policeCarStarted == true)
        {
            policeCar.Play(PlayType.Repeat);
        }

        if(policeHelicopterStarted == true)
        {
            policeHelicopter.Play(PlayType.Repeat);
        }
    }

    public static float GetVolume()
    {
        return instance.volume;
    }

    public static void SetVolume(float volume)
    {
        instance.volume = volume;
    }

    public void Awake()
    {
        instance = this;
    }

    public void Start()
    {
        // The stored sound volume is applied first, then zero when sound is off. Settings
        // themselves are not changed.
        SetVolume(Settings.GetSoundVolume());
	
        if(!Settings.IsSoundOn())
        {
            SetVolume(0);
        }
    }

    public static void PlaySound(SoundsManager.SoundEffectOnce soundInfo)
    {   
        var clip = soundInfo.GetClip();
        if(clip == null)
        {
            return;
        }

        // An effect with no clips gives null and plays nothing. Otherwise the one-shot source
        // takes the current global volume on each call, so a volume change affects the next
        // one-shot.
        instance.oneShotSource.volume = GetVolume();
        instance.oneShotSource.PlayOneShot(clip);
    }

    //==============================================================================
    // Types
    //==============================================================================

    public enum PlayType
    {
        /// <summary>
        /// None is the state after Stop and before any clip. Play(None) matches no case and changes
        /// nothing.
        /// </summary>
        None,
        Start,
        Repeat,
        End
    }

    [Serializable]
    public class SoundEffectOnce
    {
        //==============================================================================
        // Public
        //==============================================================================

        public AudioClip[] clips;

        //==============================================================================
        // Implementation
        //==============================================================================

        public AudioClip GetClip()
        {
            // An empty array gives null, which PlaySound treats as nothing to play. Otherwise a
            // random clip is picked with an index from 0 to Length-1.
            if(clips.Length == 0)
            {
                return null;
            }

            return clips[UnityEngine.Random.Range(0, clips.Length)];
        }
    }

    [Serializable]
    public class SoundEffect
    {
        //==============================================================================
        // Public
        //==============================================================================

        public AudioClip start;
        public AudioClip repeat;
        public AudioClip end;

        public AudioSource source;

        /// <summary>
        /// These are per-clip volumes in 0..1, scaled by the global sound volume when each clip
        /// starts.
        /// </summary>
        [Range(0,1)]public float volumeStart = 1;
        [Range(0,1)]public float volumeRepeat = 1;
        [Range(0,1)]public float volumeEnd = 1;

        //==============================================================================
        // Private
        //==============================================================================

        bool paused;
        /// <summary>
        /// Holds the type of the clip last started, reset to None by Stop. Play uses it to hold
        /// back non-repeat requests after a start clip.
        /// </summary>
        PlayType currentPlayType;

        //==============================================================================
        // Implementation
        //==============================================================================

        public void Play(PlayType playType)
        {
            // Start and End always interrupt the current clip. Repeat and None wait until the
            // source is silent, so a looping repeat clip is never restarted and a start clip plays
            // to its end before the loop takes over.
            if(playType == PlayType.End || playType == PlayType.Start)
            {
                source.Stop();
            }
            else
            {
                if(this.source.isPlaying == true)
                {
                    return;
                }

                // After a start clip has finished, only a Repeat request may follow; None is
                // dropped here.
                if(currentPlayType == PlayType.Start && playType != PlayType.Repeat)
                {
                    return;    
                }
            }

            switch(playType)
            {
                case PlayType.Start:
                {
                    if(this.start != null)
                    {
                        this.source.Stop();
                        this.source.clip = start;
                        this.source.loop = false;
                        // Lerp from 0 to the clip volume by the global volume multiplies the two.
                        // For example, volumeStart 0.8 at global 0.5 gives 0.4, and global 0 mutes
                        // the clip.
                        this.source.volume = Mathf.Lerp(0, this.volumeStart, GetVolume());
                        this.source.Play();
                        currentPlayType = PlayType.Start;
                    }
                    else
                    {
                        // A missing clip stops the source without changing currentPlayType; the
                        // same holds in the other two cases.
                        this.source.Stop();
                    }   
                }
                break;

                case PlayType.Repeat:
                {
                    if(this.repeat != null)
                    {
                        this.source.Stop();
                        this.source.clip = repeat;
                        // The repeat clip loops, so while it plays every later Repeat request
                        // returns early at the isPlaying check.
                        this.source.loop = true;
                        this.source.volume = Mathf.Lerp(0, this.volumeRepeat, GetVolume());
                        this.source.Play();
                        currentPlayType = PlayType.Repeat;
                    }   
                    else
                    {
                        this.source.Stop();
                    }
                }
                break;

                case PlayType.End:
                {
                    if(this.end != null)
                    {
                        this.source.Stop();
                        this.source.clip = end;
                        this.source.loop = false;
                        this.source.volume = Mathf.Lerp(0, this.volumeEnd, GetVolume());
                        this.source.Play();
                        currentPlayType = PlayType.End;
                    }   
                    else
                    {
                        this.source.Stop();
                    }
                }
                break;
            }                  
        }

        public void Stop()
        {   
            source.Stop();
            currentPlayType = PlayType.None;
        }

        public void Pause()
        {
            source.Pause();
            paused = true;
        }

        public void Resume()
        {
            // Resume restarts the source only if Pause was called since the last Resume or Reset.
            // Reset clears that flag without touching the source.
            if(paused)
            {
                source.Play();
            }
            paused = false;
        }

        public void Reset()
        {
            paused = false;
        }
    }
}
