/*
 * Shared lifecycle for pooled particle effects. Init scales particle count and emission rate by
 * the visual-effects setting and records the offset from a followed root. It then either plays and
 * calls the subclass's OnInit, or returns the object to the pool at once. Update keeps the effect
 * attached to its root while inited. Stop lets the particles run for their duration before
 * Destroy, which returns the object to the pool and reports its index to the callback. Race end or
 * restart destroys any live effect.
 */
using UnityEngine;

public class VFXBase : MonoBehaviourExt
{
    public enum Side
    {
        Left = 0,
        Right = 1,
        Center = 2
    }

    public ParticleSystem particles;
    public Vector3 baseOffset = Vector3.zero;

    private int index;
    private System.Action<int> onDestroy;
    private Transform root;

    private Vector3 position;
    private Vector3 offset = Vector3.zero;

    private bool inited = false;
    private bool initialized;
    /// <summary>
    /// Inspector values captured on the first Initialize, so reuse from the pool always scales from
    /// the originals rather than compounding.
    /// </summary>
    private int maxParticles;
    private float maxEmissionRate;

    private ObjectPool pool;

    public void Awake()
    {
        pool = ObjectPool.GetPool(ObjectPool.PoolType.VFX);
        RaceController.onEnd += OnEndRace;
        RaceController.onRestart += OnEndRace;
        GlobalEvents.OnBlocksDistanceChanged.Register(this, OnBlocksDistanceChanged);
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
        GlobalEvents.OnBlocksDistanceChanged.Unregister(OnBlocksDistanceChanged);
        RaceController.onEnd -= OnEndRace;
        RaceController.onRestart -= OnEndRace;
    }

    public virtual void OnEnable()
    {
    }

    public virtual void OnDisable()
    {
    }

    public virtual void OnBlocksDistanceChanged()
    {
    }

    private void OnEndRace()
    {
        Destroy();
    }

    public void Initialize()
    {
        if (initialized)
        {
            return;
        }

        maxParticles = particles.maxParticles;
        maxEmissionRate = particles.emissionRate;
        initialized = true;
        inited = false;
    }

    public void Init(int index, Transform root, Vector3 position, System.Action<int> onDestroy)
    {
        this.onDestroy = onDestroy;
        this.index = index;
        Initialize();
        var visual = Settings.GetVisualEffects();
        // Example: maxParticles 100 and setting 0.3 give 30; Mathf.Lerp clamps the setting to the
        // 0–1 range.
        particles.maxParticles = Mathf.RoundToInt(Mathf.Lerp(0f, maxParticles, visual));
        particles.emissionRate = Mathf.Lerp(0f, maxEmissionRate, visual);
        this.root = root;
        this.position = position;
        // A zero position follows the root exactly. Otherwise offset is root minus position, so a
        // position 2 units left of the root yields offset x = 2 and GetSide returns Right.
        if (position == Vector3.zero)
        {
            offset = Vector3.zero;
        }
        else if(this.root != null)
        {
            offset = this.root.position - this.position;
        }
        else
        {
            // With no root the raw position is kept, but Update never moves the object.
            offset = this.position;
        }

        if (visual > 0 || IsImportantEffect())
        {
            particles.Play();
            OnInit();
            inited = true;
            // Places the effect in the same frame instead of waiting for the next Update.
            Update();
        }
        else
        {
            Destroy();
        }
    }

    public Side GetSide()
    {
        // An offset within ±0.1 on x counts as Center.
        if (offset.x < -0.1f)
        {
            return Side.Left;
        }
        if (offset.x > 0.1f)
        {
            return Side.Right;
        }

        return Side.Center;
    }

    public virtual bool IsImportantEffect()
    {
        return false;
    }

    public virtual void OnInit()
    {
    }

    public void Stop()
    {
        inited = false;

        if (gameObject == null)
        {
            return;
        }

        if (!gameObject.activeInHierarchy)
        {
            return;
        }

        particles.Stop();
        // The object goes back to the pool after the particle system's duration, letting emitted
        // particles finish.
        Destroy(particles.duration);
    }

    public void Stop(float delay)
    {
        inited = false;

        if (!gameObject.activeInHierarchy)
        {
            return;
        }

        // Calls the parameterless Stop after the delay; inited is already false, so the effect
        // stops following its root meanwhile.
        StartCoroutine(WaitForSecondsUnscaled(delay, Stop));
    }

    public void Destroy(float delay)
    {
        StartCoroutine(WaitForSecondsUnscaled(delay, Destroy));
    }

    public void Destroy()
    {
        inited = false;
        // The callback runs after the pool has taken the object back.
        pool.Destroy(this);

        if (onDestroy != null)
        {
            onDestroy(index);
        }
    }

    public void Update()
    {
        if (!inited)
        {
            return;
        }

        if (root != null)
        {
            transform.position = root.position + offset + baseOffset;
        }
    }
}
