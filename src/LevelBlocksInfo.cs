/*
 * Keeps resource paths for regular, hidden and empty road blocks and turns them into RoadBlock
 * objects through ME.Utilities.GetFromCache with the BlockInfo cache type. Each getter makes that
 * call again every time it is used.
 */
using UnityEngine;

public class LevelBlocksInfo : ScriptableObject
{
    //---------------------------------------------------------------
    public string[] roadBlocksPaths;
    public string[] hiddenBlocksPaths;
    public string emptyBlockPath = string.Empty;

    //---------------------------------------------------------------
    public RoadBlock[] GetBlocks()
    {
        return ME.Utilities.GetFromCache<RoadBlock>(
            roadBlocksPaths,
            ME.Utilities.CacheType.BlockInfo);
    }

    //---------------------------------------------------------------
    public RoadBlock[] GetBlocksHidden()
    {
        return ME.Utilities.GetFromCache<RoadBlock>(
            hiddenBlocksPaths,
            ME.Utilities.CacheType.BlockInfo);
    }

    //---------------------------------------------------------------
    public RoadBlock GetEmptyBlock()
    {
        // A single path here gives a single block rather than an array.
        return ME.Utilities.GetFromCache<RoadBlock>(
            emptyBlockPath,
            ME.Utilities.CacheType.BlockInfo);
    }


}
