using UnityEngine;
using System.Collections;

// The garage fireworks on a purchase: plays its particles, then reports when they are over.
public class FireWork : MonoBehaviourExt
{
    public ParticleSystem[] particles;
    public float duration = 2f;

    public void Play(System.Action onComplete)
    {
        gameObject.SetActive(true);
        StopAllCoroutines();
        StartCoroutine(Play_INTERNAL(onComplete));
    }

    private IEnumerator Play_INTERNAL(System.Action onComplete)
    {
        foreach (var particle in particles)
        {
            particle.Clear();
            particle.Play();
        }

        yield return new WaitForSeconds(duration);

        foreach (var particle in particles)
        {
            particle.Stop();
        }

        if (onComplete != null) onComplete();
    }
}
