/*
 * Empty component with no fields or behaviour; its constructor does nothing.
 */
using UnityEngine;

public class LockedByPreviousMap : MonoBehaviourExt
{
	public LockedByPreviousMap ()
	{}
}
