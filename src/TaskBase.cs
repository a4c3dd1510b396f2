/*
 * Base task asset with do-nothing hooks. By default it reports type None and returns false for
 * completed, failed and valid.
 */
using UnityEngine;

public class TaskBase : ScriptableObject
{
	#region Types

	public enum Type
	{
		None,
		Task,
		Dialog
	}

	#endregion

	#region Methods

	public virtual Type GetItemType()
	{
		return Type.None;
	}
	public virtual void OnStart() {}
	public virtual void OnUpdate() { }
	public virtual void OnEnd() { }
	public virtual bool IsCompleted() { return false; }
	public virtual bool IsFailed() { return false; }
	public virtual bool IsValid() { return false; }
	#endregion
}
