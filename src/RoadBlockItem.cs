/*
 * Marker component with no members; RoadBlock.Preload instantiates cached ones as children named
 * BASE.
 */
using UnityEngine;

public class RoadBlockItem : MonoBehaviourExt
{
}
