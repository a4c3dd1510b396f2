// Stand-in for the Unity engine: the frame loop the player program and the tests drive.
// Not a Unity type: Unity's player does this part itself.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		internal sealed class Invocation
		{
			public MonoBehaviour owner;
			public string method;
			public float time, rate;
		}

		public const float frameTime = 1f / 30f;
		internal const float timeEpsilon = 1e-4f;

		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<Invocation> invokes = new List<Invocation>();
		internal static readonly List<KeyValuePair<Object, float>> pendingDestroys = new List<KeyValuePair<Object, float>>();
		internal static readonly List<string> pendingLevels = new List<string>();
		internal static readonly List<KeyValuePair<string, Action>> levels = new List<KeyValuePair<string, Action>>();
		internal static int suspend;
		static readonly Dictionary<(Type, string), MethodInfo[]> methods = new Dictionary<(Type, string), MethodInfo[]>();

		public static readonly List<string> openedUrls = new List<string>();
		public static bool quitRequested { get; private set; }

		// the objects at the top of the scene, in creation order
		public static GameObject[] roots => objects.Where(o => (object)o.transform.parentValue == null).ToArray();

		public static void RegisterLevel(string name, Action build)
		{
			levels.RemoveAll(l => l.Key == name);
			levels.Add(new KeyValuePair<string, Action>(name, build));
		}

		public static void Step(int frames = 1)
		{
			for (int i = 0; i < frames; i++) Frame();
		}

		// runs frames until that much unscaled time has passed (a paused game still runs frames)
		public static void Run(float seconds)
		{
			Step(Mathf.Max(1, (int)Math.Ceiling(seconds / frameTime - 0.0001f)));
		}

		// sends a message such as OnApplicationPause (with its argument) to every active script
		public static void Broadcast(string message, object arg = null)
		{
			foreach (var mb in behaviours.ToArray())
			{
				if (!mb.destroyed && mb.owner.Alive) Call(mb, message, arg, arg != null);
			}
		}

		public static void Quit()
		{
			if (quitRequested) return;
			quitRequested = true;
			Broadcast("OnApplicationQuit");
			PlayerPrefs.Save();
		}

		public static void Reset()
		{
			// the old world ends as a quitting player's does: OnDisable and OnDestroy, so static events let go of it
			foreach (var go in roots)
			{
				try { Object.DestroyImmediate(go); }
				catch (Exception e) { Debug.LogException(e); }
			}
			foreach (var go in objects.ToArray())
			{
				foreach (var c in go.components) c.destroyed = true;
				go.destroyed = true;
			}
			objects.Clear();
			behaviours.Clear();
			coroutines.Clear();
			invokes.Clear();
			pendingDestroys.Clear();
			pendingLevels.Clear();
			levels.Clear();
			openedUrls.Clear();
			quitRequested = false;
			suspend = 0;
			Time.Reset();
			PlayerPrefs.Reset();
			Resources.Reset();
			UnityEngine.Random.seed = 0;
			Input.acceleration = new Vector3(0f, 0f, -1f);
			Input.touches = new Touch[0];
		}

		static void Frame()
		{
			WWW.WaitForRequests();
			Time.Advance();
			var scripts = behaviours.ToArray();
			foreach (var mb in scripts) Message(mb, "FixedUpdate");
			foreach (var mb in scripts) Message(mb, "Update");
			RunCoroutines(false);
			RunInvokes();
			foreach (var mb in scripts) Message(mb, "LateUpdate");
			RunCoroutines(true);
			foreach (var d in pendingDestroys.Where(d => d.Value <= Time.time + timeEpsilon).ToArray())
			{
				pendingDestroys.Remove(d);
				Object.DestroyImmediate(d.Key);
			}
			foreach (var level in pendingLevels.ToArray())
			{
				pendingLevels.Remove(level);
				var build = levels.FirstOrDefault(l => l.Key == level).Value;
				if (build == null)
				{
					Debug.LogError("Level '" + level + "' couldn't be loaded because it has not been added to the build settings.");
					continue;
				}
				build();
			}
		}

		// a per-frame message, with Start called once before the first of them
		static void Message(MonoBehaviour mb, string name)
		{
			if (mb.destroyed || !mb.enableNotified) return;
			if (!mb.started)
			{
				mb.started = true;
				Call(mb, "Start");
				if (mb.destroyed || !mb.enableNotified) return;
			}
			Call(mb, name);
		}

		static void RunCoroutines(bool endOfFrame)
		{
			foreach (var c in coroutines.ToArray())
			{
				if (c.Ready(endOfFrame)) c.Advance();
			}
			coroutines.RemoveAll(c => c.finished);
		}

		static void RunInvokes()
		{
			foreach (var i in invokes.ToArray())
			{
				if (i.time > Time.time + timeEpsilon || !invokes.Contains(i)) continue;
				if (i.rate < 0f) invokes.Remove(i);
				else i.time += Math.Max(i.rate, Time.deltaTime);
				Call(i.owner, i.method);
			}
		}

		// brings a script's Awake/OnEnable/OnDisable up to date with its object's state
		internal static void Sync(MonoBehaviour mb)
		{
			if (mb.destroyed) return;
			if (mb.owner.Alive && !mb.dying)
			{
				if (!mb.awoken)
				{
					mb.awoken = true;
					Call(mb, "Awake");
				}
				bool on = mb.enabled && mb.owner.Alive && !mb.dying && !mb.destroyed;
				if (on && !mb.enableNotified)
				{
					mb.enableNotified = true;
					Call(mb, "OnEnable");
				}
				else if (!on && mb.enableNotified)
				{
					mb.enableNotified = false;
					Call(mb, "OnDisable");
				}
			}
			else
			{
				if (mb.enableNotified)
				{
					mb.enableNotified = false;
					Call(mb, "OnDisable");
				}
				if (!mb.owner.Alive || mb.dying)
				{
					foreach (var c in coroutines) if (c.owner == mb) c.finished = true;
				}
			}
		}

		internal static void SyncTree(GameObject go)
		{
			if (!go.live) return;
			foreach (var c in go.components.ToArray())
			{
				if (c is MonoBehaviour mb) Sync(mb);
			}
			foreach (var child in go.transform.children.ToArray()) SyncTree(child.owner);
		}

		internal static void Forget(MonoBehaviour mb)
		{
			behaviours.Remove(mb);
			foreach (var c in coroutines) if (c.owner == mb) c.finished = true;
			invokes.RemoveAll(i => i.owner == mb);
		}

		internal static MethodInfo FindMethod(Type type, string name, bool withArgument)
		{
			if (!methods.TryGetValue((type, name), out var found))
			{
				found = new MethodInfo[2];
				for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				{
					foreach (var m in t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					{
						int n = m.GetParameters().Length;
						if (m.Name == name && n < 2 && !m.ContainsGenericParameters && found[n] == null) found[n] = m;
					}
				}
				methods[(type, name)] = found;
			}
			return withArgument ? found[1] ?? found[0] : found[0] ?? found[1];
		}

		// calls a message by name as Unity does; a returned IEnumerator runs as a coroutine
		internal static bool Call(MonoBehaviour mb, string name, object arg = null, bool withArgument = false)
		{
			var m = FindMethod(mb.GetType(), name, withArgument);
			if (m == null) return false;
			var parameters = m.GetParameters();
			object[] args = null;
			if (parameters.Length == 1)
			{
				var pt = parameters[0].ParameterType;
				args = new[] { arg ?? (pt.IsValueType ? Activator.CreateInstance(pt) : null) };
			}
			try
			{
				var result = m.Invoke(mb, args);
				if (result is IEnumerator routine) mb.StartCoroutine(routine);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
			}
			catch (ArgumentException e)
			{
				Debug.LogError("Failed to call function " + name + " of class " + mb.GetType().Name + ": " + e.Message);
			}
			return true;
		}
	}
}
