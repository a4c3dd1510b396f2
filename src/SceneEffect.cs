/*
 * Scales a particle effect by a requested density multiplied by the visual-effects setting, and
 * rescales it when that setting changes. Init records the systems' starting particle counts.
 * SetDensity_INTERNAL then sets each system's maxParticles and emission rate to the base count
 * times that factor, covering the main system and the optional camera system.
 */
using UnityEngine;

public class SceneEffect : MonoBehaviourExt
{
	public ParticleSystem mainParticleSystem;
	public ParticleSystem cameraParticleSystem;

	private float settingsQuality;
	private float density;
	private int maxParticles;
	private int cameraParticleSystemMaxParticles;
	private bool inited;

	public void OnEnable()
	{
		// inited makes this a one-time capture, so re-enabling after scaling does not record an
		// already scaled count as the base.
		this.Init();
		Settings.onVisualEffectsChanged += this.OnChanged;
	}

	public void OnDisable()
	{
		Settings.onVisualEffectsChanged -= this.OnChanged;
	}

	// the systems' own counts, read once: SetDensity scales them from these
	private void Init()
	{
		if (this.inited) return;
		this.maxParticles = this.mainParticleSystem.maxParticles;
		if (this.cameraParticleSystem != null) this.cameraParticleSystemMaxParticles = this.cameraParticleSystem.maxParticles;
		this.inited = true;
	}

	private void OnChanged(float value)
	{
		this.settingsQuality = value;
		// reuses the last density passed to SetDensity; before any call, density is 0, so a
		// settings change sets both systems to zero particles.
		this.SetDensity_INTERNAL(this.density * this.settingsQuality);
	}

	public void SetDensity(float density)
	{
		this.density = density;
		this.settingsQuality = Settings.GetVisualEffects();
		this.SetDensity_INTERNAL(this.density * this.settingsQuality);
	}

	private void SetDensity_INTERNAL(float density)
	{
		// the same value becomes maxParticles (rounded) and particles per second: a base of 200
		// with density 0.5 and quality 0.8 gives 80 and 80.
		var mp = this.maxParticles * density;
		this.mainParticleSystem.maxParticles = Mathf.RoundToInt(mp);
		this.mainParticleSystem.emissionRate = mp;
		if (this.cameraParticleSystem != null)
		{
			mp = this.cameraParticleSystemMaxParticles * density;
			this.cameraParticleSystem.maxParticles = Mathf.RoundToInt(mp);
			this.cameraParticleSystem.emissionRate = mp;
		}
	}

	public void SetColors(Color mainColor, Color screenColor)
	{
		this.mainParticleSystem.startColor = mainColor;
		if (this.cameraParticleSystem != null) this.cameraParticleSystem.startColor = screenColor;
	}

	public void Destroy()
	{
		GameObject.Destroy(this.gameObject);
	}
}
