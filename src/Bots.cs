/*
 * Exposes the scene's bot items through static calls, using the component instance that Awake last
 * stored.
 */
using UnityEngine;



public class Bots : MonoBehaviourExt
{
    public BotsInfo info;

    private static Bots instance;

    #region methods
    public void Awake()
    {
        instance = this;
    }
    #endregion

    public static BotsInfo.Item[] GetItems()
    {
        return instance.info.items;
    }

    public static BotsInfo.Item GetRandomItem()
    {
        return instance.info.GetRandomItem();
    }
}
