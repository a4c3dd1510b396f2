// Stand-in for the Unity engine: coroutines and the yield instructions they wait on.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone => true;
		public float progress => 1f;
		public bool allowSceneActivation { get; set; } = true;
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour owner;
		internal readonly IEnumerator routine;
		internal bool finished;
		readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		object wait;
		int waitFrame;
		float resumeTime;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			this.owner = owner;
			this.routine = routine;
			stack.Push(routine);
		}

		internal bool Ready(bool endOfFrame)
		{
			if (finished) return false;
			if (wait is WaitForEndOfFrame) return endOfFrame;
			if (endOfFrame) return false;
			switch (wait)
			{
				case WaitForSeconds _: return Time.time + Engine.timeEpsilon >= resumeTime && waitFrame < Time.frameCount;
				case Coroutine c: return c.finished;
				case WWW www: return www.isDone;
				default: return waitFrame < Time.frameCount;
			}
		}

		// runs the routine to its next yield; nested enumerators run inside it
		internal void Advance()
		{
			while (!finished)
			{
				if (stack.Count == 0)
				{
					finished = true;
					return;
				}
				var top = stack.Peek();
				bool more;
				try
				{
					more = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					finished = true;
					return;
				}
				if (!more)
				{
					stack.Pop();
					continue;
				}
				var current = top.Current;
				if (current is IEnumerator nested)
				{
					stack.Push(nested);
					continue;
				}
				if (current is Coroutine c && c.finished) continue;
				wait = current;
				waitFrame = Time.frameCount;
				if (current is WaitForSeconds ws) resumeTime = Time.time + ws.seconds;
				return;
			}
		}
	}
}
