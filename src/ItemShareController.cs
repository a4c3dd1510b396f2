/*
 * Passes share-item use to the scene component's info through a static call, skipping it while a
 * race is starting or has started.
 */
using UnityEngine;

using static ServerCommon;

public class ItemShareController : MonoBehaviourExt
{
    public ItemShareInfo info;

    private static ItemShareController instance;

    #region methods
    public void Awake()
    {
        instance = this;
    }
    #endregion

    #region static
    public static void TryToUse()
    {
        if (RaceController.IsStarting() || RaceController.IsStarted())
            return;

        instance.info.TryToUse();
    }
    #endregion
}
