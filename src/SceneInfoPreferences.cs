/*
 * Holds scene assets for mud, frost, fog and weather, and manages one live rain and one live snow
 * effect created from the prefab fields. Loading an effect destroys any earlier instance of the
 * same kind, then parents the new one under the given root and applies density and colours.
 */
using UnityEngine;

public class SceneInfoPreferences : ScriptableObject {
	
	public Texture2D mudTexture;
	public Texture2D mudNormal;
	public Shader mudShader;
	
	public Texture2D frostTexture;
	public Texture2D frostNormal;
	public Shader frostShader;
	
	public Shader globalFogShader;
	
	public SceneEffect rain;
	public SceneEffect snow;
	
	/// <summary>
	/// Private and not marked SerializeField, so Unity does not save these runtime instances.
	/// </summary>
	SceneEffect rainInstance;
	SceneEffect snowInstance;

	public void ClearSnowInstance()
	{
		if(snowInstance != null)
		{
			snowInstance.Destroy();
		}
	}
	
	public void ClearRainInstance()
	{
		if(rainInstance != null)
		{
			rainInstance.Destroy();
		}
	}
	
	public void LoadSnowInstance(Transform root, float density, Color mainParticlesColor, Color screenParticlesColor)
	{
		if(snowInstance != null)
		{
			ClearSnowInstance();
		}
		
		snowInstance = MonoBehaviourExt.Instantiate(snow);
		snowInstance.SetParent(root);
		snowInstance.SetDensity(density);
		snowInstance.SetColors(mainParticlesColor, screenParticlesColor);
	}
	
	public void LoadRainInstance(Transform root, float density, Color mainParticlesColor, Color screenParticlesColor)
	{
		if(rainInstance != null)
		{
			ClearRainInstance();
		}
		
		rainInstance = MonoBehaviourExt.Instantiate(rain);
		rainInstance.SetParent(root);
		rainInstance.SetDensity(density);
		rainInstance.SetColors(mainParticlesColor, screenParticlesColor);
	}
}
