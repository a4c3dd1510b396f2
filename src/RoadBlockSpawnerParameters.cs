/*
 * Inspector settings that pick, at random and per spawned block, whether it is inverted and
 * whether a preset is activated. Each property rolls again on every read and is true only when the
 * feature is allowed and 1f.Random() exceeds its threshold.
 */
using LionUnityToolkit;
using UnityEngine;

public class RoadBlockSpawnerParameters : MonoBehaviour {

    public bool                 canHavePresets;
    public bool                 canBeInverted;
    public float                presetRandomThreshold           = .5f;
    public float                inversionRandomThreshold        = .5f;

    public bool shouldInvert {
        get { return canBeInverted && 1f.Random() > inversionRandomThreshold; }
    }

    public bool shouldActivatePreset {
        get { return canHavePresets && 1f.Random() > presetRandomThreshold; }
    }
}
