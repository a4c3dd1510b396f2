// Stand-in for the Unity engine: GameObject, its components, activation, messages and scene look-ups.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool live, dying, activeSelfValue = true;

		public int layer;
		public string tag = "Untagged";
		public bool isStatic;

		public Transform transform { get; }

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name)
		{
			this.name = name;
			transform = (Transform)AttachComponent(typeof(Transform));
			if (Engine.suspend == 0)
			{
				live = true;
				Engine.objects.Add(this);
			}
		}

		public bool activeSelf => activeSelfValue;

		public bool activeInHierarchy => activeSelfValue && !dying && ((object)transform.parentValue == null || transform.parentValue.owner.activeInHierarchy);

		// live in the scene (not a prefab template), active and not being destroyed: receives messages
		internal bool Alive => live && !destroyed && activeInHierarchy;

		public GameObject gameObject => this;

		public Camera camera => GetComponent<Camera>();
		public Collider collider => GetComponent<Collider>();
		public Light light => GetComponent<Light>();

		public void SetActive(bool value)
		{
			if (destroyed || activeSelfValue == value) return;
			activeSelfValue = value;
			Engine.SyncTree(this);
		}

		public bool CompareTag(string tag) => this.tag == tag;

		internal Component AttachComponent(Type type)
		{
			var c = (Component)Activator.CreateInstance(type, true);
			c.owner = this;
			components.Add(c);
			return c;
		}

		public Component AddComponent(Type type)
		{
			if (destroyed) return null;
			if (type == typeof(Transform)) return null;
			foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
			{
				if (GetComponent(rc.type) == null) AddComponent(rc.type);
			}
			var c = AttachComponent(type);
			if (live && c is MonoBehaviour mb)
			{
				Engine.behaviours.Add(mb);
				Engine.Sync(mb);
			}
			return c;
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component GetComponent(Type type)
		{
			foreach (var c in components)
			{
				if (type.IsInstanceOfType(c)) return c;
			}
			return null;
		}

		public T GetComponent<T>()
		{
			foreach (var c in components)
			{
				if (c is T t) return t;
			}
			return default;
		}

		public Component GetComponent(string type)
		{
			return components.FirstOrDefault(c => c.GetType().Name == type || c.GetType().FullName == type);
		}

		public T[] GetComponents<T>() => components.OfType<T>().ToArray();

		public Component[] GetComponents(Type type) => components.Where(type.IsInstanceOfType).ToArray();

		public T GetComponentInChildren<T>() => GetComponentsInChildren<T>(false).FirstOrDefault();

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			var found = new List<T>();
			CollectInChildren(found, includeInactive);
			return found.ToArray();
		}

		void CollectInChildren<T>(List<T> found, bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy) return;
			found.AddRange(components.OfType<T>());
			foreach (var child in transform.children) child.owner.CollectInChildren(found, includeInactive);
		}

		public T GetComponentInParent<T>() => GetComponentsInParent<T>(false).FirstOrDefault();

		public T[] GetComponentsInParent<T>(bool includeInactive = false)
		{
			var found = new List<T>();
			for (var t = transform; t != null; t = t.parentValue)
			{
				if (includeInactive || t.owner.activeInHierarchy) found.AddRange(t.owner.components.OfType<T>());
			}
			return found.ToArray();
		}

		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			if (!Deliver(methodName, value) && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
			}
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			SendMessage(methodName, null, options);
		}

		public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			bool received = false;
			foreach (var go in transform.Subtree().Select(t => t.owner).ToArray()) received |= go.Deliver(methodName, value);
			if (!received && options == SendMessageOptions.RequireReceiver) Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
		}

		// Unity delivers to every MonoBehaviour of an active object, enabled or not
		bool Deliver(string methodName, object value)
		{
			if (!Alive) return false;
			bool received = false;
			foreach (var mb in components.OfType<MonoBehaviour>().ToArray())
			{
				if (!mb.destroyed) received |= Engine.Call(mb, methodName, value, value != null);
			}
			return received;
		}

		internal void DestroyTree()
		{
			if (destroyed || dying) return;
			var all = transform.Subtree().Select(t => t.owner).ToList();
			dying = true;
			Engine.SyncTree(this);
			foreach (var go in all)
			{
				foreach (var mb in go.components.OfType<MonoBehaviour>().ToArray())
				{
					if (mb.awoken && !mb.destroyed) Engine.Call(mb, "OnDestroy");
				}
			}
			foreach (var go in all)
			{
				foreach (var c in go.components)
				{
					if (c is MonoBehaviour mb) Engine.Forget(mb);
					c.destroyed = true;
				}
				go.destroyed = true;
				Engine.objects.Remove(go);
			}
			transform.SetParent(null, false);
		}

		internal void MakeLive()
		{
			foreach (var go in transform.Subtree().Select(t => t.owner))
			{
				go.live = true;
				Engine.objects.Add(go);
				Engine.behaviours.AddRange(go.components.OfType<MonoBehaviour>());
			}
			Engine.SyncTree(this);
		}

		public static GameObject Find(string name)
		{
			if (name.Contains("/"))
			{
				var parts = name.TrimStart('/').Split(new[] { '/' }, 2);
				foreach (var root in Engine.objects.Where(o => (object)o.transform.parentValue == null && o.name == parts[0] && o.activeInHierarchy))
				{
					var t = parts.Length == 1 ? root.transform : root.transform.Find(parts[1]);
					if (t != null && t.owner.activeInHierarchy) return t.owner;
				}
				return null;
			}
			return Engine.objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);
		}
	}
}
