/*
 * Exposes the scene's preferences through a static getter that uses the instance stored in Awake.
 */
using UnityEngine;

public class ScenePreferences : MonoBehaviourExt
{
    public SceneInfoPreferences preferences;

    static ScenePreferences instance;

    public void Awake()
    {
        instance = this;
    }

    public static SceneInfoPreferences GetPreferences()
    {
        return instance.preferences;
    }
}
