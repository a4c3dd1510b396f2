using UnityEngine;

// The default gameplay tuning, for maps and missions that name none
public static class Gameplay
{
    public const string infoPath = "GameplayInfo";

    private static GameplayInfo info;

    public static GameplayInfo GetInfo()
    {
        if (info == null)
        {
            info = Resources.Load<GameplayInfo>(infoPath);
            if (info == null)
            {
                info = ScriptableObject.CreateInstance<GameplayInfo>();
            }
        }
        return info;
    }
}
