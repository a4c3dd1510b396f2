/*
 * Wraps one particle system. Its start color, particle cap and emission rate are scaled by a
 * strength times the visual-effects setting, and its container is hidden when stopped. Init
 * records the authored values once, so every later scaling starts from them. Stop lets live
 * particles run out for the system's duration before hiding, unless the stop is forced or the
 * object can't run a coroutine.
 */
using UnityEngine;
using System.Collections;

public class VFX : MonoBehaviourExt
{
    public GameObject container;
    public ParticleSystem system;

    float stopTime, initEmissionRate, initEmissionRateMin;
    Color initColor, initColorMin;
    int initMaxParticles, initMaxParticlesMin;
    bool inited, isPlaying;

    // PUBLIC METHODS

    public void Init()
    {
        if (inited)
            return;
        initColor = system.startColor;
        initMaxParticles = system.maxParticles;
        initEmissionRate = system.emissionRate;
        // The minimum color keeps the RGB and sets alpha to zero, so low strength fades the
        // particles rather than changing their hue.
        initColorMin = initColor; initColorMin.a = 0f;
        initMaxParticlesMin = 0;
        initEmissionRateMin = 0f;
        inited = true;
        isPlaying = false;
    }

    public void Play(float strength = 1f)
    {
        // A Play while already playing is ignored, even with a different strength.
        if (isPlaying)
            return;
        Init();
        isPlaying = true;
        // Mathf.Lerp clamps t to 0..1, so the results never exceed the authored values. With
        // strength 1 and setting 0.5, an authored cap of 100 becomes 50 particles.
        strength = Mathf.Lerp(0f, strength, Settings.GetVisualEffects());
        system.startColor = Color.Lerp(initColorMin, initColor, strength);
        system.maxParticles = Mathf.RoundToInt(Mathf.Lerp(initMaxParticlesMin, initMaxParticles, strength));
        system.emissionRate = Mathf.Lerp(initEmissionRateMin, initEmissionRate, strength);
        container.SetActive(true);
        system.Play();
        // The system's duration serves as the delay before the container is hidden.
        stopTime = system.duration;
    }

    public void Stop(bool forced = false)
    {
        // forced skips the playing check, so a forced stop always hides the container.
        if (!isPlaying && !forced)
            return;
        system.Stop();
        // A coroutine can only start on an enabled, active behaviour. Otherwise the container is
        // hidden at once.
        if (!forced && stopTime > 0f && enabled && gameObject.activeInHierarchy)
            StartCoroutine(Stop_INTERNAL());
        else
        {
            isPlaying = false;
            container.SetActive(false);
        }
    }

    // PRIVATE METHODS

    // a deactivation ends the delayed stop's coroutine: the effect stops here, so that it plays again
    void OnDisable()
    {
        if (isPlaying)
            Stop(true);
    }

    IEnumerator Stop_INTERNAL()
    {
        // After the wait, the state clears and the container hides, as in the immediate branch.
        yield return new WaitForSeconds(stopTime);
        isPlaying = false;
        container.SetActive(false);
    }
};
