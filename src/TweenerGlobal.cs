using UnityEngine;

// Shared tweeners: instance runs on unscaled time (UI), gameTimeInstance on game time
public static class TweenerGlobal
{
    private static ME.Tweener _instance;
    private static ME.Tweener _gameTimeInstance;

    public static ME.Tweener instance
    {
        get
        {
            if (_instance == null) _instance = Create("TweenerGlobal", true);
            return _instance;
        }
    }

    public static ME.Tweener gameTimeInstance
    {
        get
        {
            if (_gameTimeInstance == null) _gameTimeInstance = Create("TweenerGlobal.GameTime", false);
            return _gameTimeInstance;
        }
    }

    private static ME.Tweener Create(string name, bool ignoreTimeScale)
    {
        var go = new GameObject(name);
        Object.DontDestroyOnLoad(go);
        var tweener = go.AddComponent<ME.Tweener>();
        tweener.ignoreTimeScale = ignoreTimeScale;
        return tweener;
    }
}
