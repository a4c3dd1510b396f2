using UnityEngine;

// The look of a map: sky colour, the directional light's angle, the sun (none at night), and the weather (rain or snow from
// SceneInfoPreferences, following the game camera)
public class SceneInfo : ScriptableObject
{
    public enum Type
    {
        Day,
        Night,
        Rain,
        Snow
    }

    public Type type;

    public Color backgroundColor = new Color(0.5f, 0.7f, 0.9f);

    public Vector3 lightRotation = new Vector3(50f, -30f, 0f);

    public float weatherDensity = 1f;
    public Color mainParticlesColor = Color.white;
    public Color screenParticlesColor = Color.white;

    [System.NonSerialized]
    private bool weatherLoaded;

    public void Apply(Camera gameCamera, Camera effectsCamera, Light light, Light sunLight)
    {
        if (gameCamera != null)
        {
            gameCamera.backgroundColor = backgroundColor;
        }
        if (effectsCamera != null)
        {
            effectsCamera.backgroundColor = backgroundColor;
        }

        if (light != null)
        {
            light.transform.rotation = Quaternion.Euler(lightRotation);
        }
        if (sunLight != null)
        {
            sunLight.enabled = type != Type.Night;
        }

        if ((type == Type.Rain || type == Type.Snow) && gameCamera != null)
        {
            SceneInfoPreferences preferences = ScenePreferences.GetPreferences();
            if (type == Type.Rain)
            {
                preferences.LoadRainInstance(gameCamera.transform, weatherDensity, mainParticlesColor, screenParticlesColor);
            }
            else
            {
                preferences.LoadSnowInstance(gameCamera.transform, weatherDensity, mainParticlesColor, screenParticlesColor);
            }
            weatherLoaded = true;
        }
    }

    // Takes the weather away again
    public void Clear()
    {
        if (!weatherLoaded)
        {
            return;
        }
        weatherLoaded = false;

        SceneInfoPreferences preferences = ScenePreferences.GetPreferences();
        preferences.ClearRainInstance();
        preferences.ClearSnowInstance();
    }
}
