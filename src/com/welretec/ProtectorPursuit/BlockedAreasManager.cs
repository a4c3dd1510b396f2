/*
 * Keeps the list of enabled blocked areas, fed by the enable and disable events of every
 * BlockedArea, and after each change broadcasts the whole list.
 */
using System.Collections.Generic;
using UnityEngine;

namespace com.welretec.ProtectorPursuit
{
    public class BlockedAreasManager : MonoBehaviour
    {
        private LinkedList<BlockedArea> frontaBlockedAreas = new LinkedList<BlockedArea>();

        private void Awake()
        {
            GlobalEvents.OnFrontalBlockedAreaEnable.Register(this, OnFrontalBlockedAreaEnable);
            GlobalEvents.OnFrontalBlockedAreaDisable.Register(this, OnFrontalBlockedAreaDisable);
        }

        private void OnFrontalBlockedAreaEnable(BlockedArea blockedArea)
        {
            frontaBlockedAreas.AddLast(blockedArea);
            // The same list object is passed each time, so listeners holding it see later changes.
            GlobalEvents.OnBlockedAreasChange.Call(frontaBlockedAreas);
        }

        private void OnFrontalBlockedAreaDisable(BlockedArea blockedArea)
        {
            // LinkedList.Remove returns false for an area that is not in the list, so nothing
            // fails.
            frontaBlockedAreas.Remove(blockedArea);
            GlobalEvents.OnBlockedAreasChange.Call(frontaBlockedAreas);
        }
    }
}
