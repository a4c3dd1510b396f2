// Stand-in for the Unity engine: Resources.Load reads Resources/<path>.json beside the program. Format:
// * asset (ScriptableObject, TextAsset, ...): { "$type": "CarsInfo", "field": value, ... }
// * prefab or view, a GameObject tree (every key optional; position, rotation in euler degrees and scale are local):
//   { "name": "X", "active": true, "layer": 0, "tag": "Untagged", "position": {"x":0,"y":0,"z":0}, "rotation": {..}, "scale": {..},
//     "components": [ { "$type": "Window", "enabled": true, "field": value, ... } ], "children": [ { same shape } ] }
// * "$type": a type of any loaded assembly, "CarsInfo", "ME.Tweener", "Outer+Inner" (a bare name finds a unique namespaced type).
// * values of fields or properties: numbers, strings, bools; enums by name or number; arrays and lists; plain [Serializable]
//   objects (optional "$type" for a subclass); Vector2/3, Quaternion, Color, Rect as {"x":..} / {"r":..} (missing "a" is 1);
//   {"$ref": "Child/Path"}: the GameObject below the prefab root ("" is the root), or its Transform or component of the
//   field's type; {"$res": "Path/In/Resources"}: another resource.
// Art (Texture2D, Material, Mesh, AudioClip, ...) with no file is a blank object of the asked type.
// Placeholders: a prefab's component leaving a serialized Object field (public or [SerializeField], not [HideInInspector],
// not an array or list) null gets a blank one: an asset type a new instance; GameObject, Transform or a component type a new
// child object named after the field (carrying that component).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
	public static class Resources
	{
		const int placeholderDepth = 3;
		static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
		static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

		public static Object Load(string path) => Load(path, typeof(Object));

		public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

		public static Object Load(string path, Type type)
		{
			if (!cache.TryGetValue(path, out var asset))
			{
				var file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".json");
				if (File.Exists(file)) asset = LoadFile(path, file);
				else if (IsArt(type)) asset = cache[path] = Blank(type, Path.GetFileName(path));
				else return null;
			}
			if (asset == null || type.IsInstanceOfType(asset)) return asset;
			if (asset is GameObject go && typeof(Component).IsAssignableFrom(type)) return go.GetComponent(type);
			return null;
		}

		public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation();

		internal static void Reset() => cache.Clear();

		static bool IsArt(Type t) => t != typeof(Object) && !t.IsAbstract && !typeof(GameObject).IsAssignableFrom(t)
			&& !typeof(Component).IsAssignableFrom(t) && !typeof(ScriptableObject).IsAssignableFrom(t);

		static Object Blank(Type t, string name)
		{
			var o = (Object)Serialization.CreateInstance(t);
			o.name = name;
			return o;
		}

		sealed class Prefab
		{
			public GameObject root;
			public readonly List<KeyValuePair<Component, JObject>> components = new List<KeyValuePair<Component, JObject>>();
		}

		static Object LoadFile(string path, string file)
		{
			Engine.suspend++;
			try
			{
				var json = JObject.Parse(File.ReadAllText(file));
				if (json["$type"] != null)
				{
					var type = FindType((string)json["$type"], typeof(Object));
					var asset = type == typeof(TextAsset) ? new TextAsset(json["text"] is JArray lines ? string.Join("\n", lines) : (string)json["text"]) { name = Path.GetFileName(path) } : Blank(type, Path.GetFileName(path));
					cache[path] = asset;
					if (!(asset is TextAsset)) Populate(asset, json, null);
					FillSerializable(asset, 0);
					return asset;
				}
				var prefab = new Prefab();
				prefab.root = Build(json, null, prefab);
				if (json["name"] == null) prefab.root.name = Path.GetFileName(path);
				cache[path] = prefab.root;
				foreach (var c in prefab.components) Populate(c.Key, c.Value, prefab);
				foreach (var c in prefab.components) FillPlaceholders(c.Key, 0);
				return prefab.root;
			}
			catch (Exception e)
			{
				Debug.LogError("Resources: cannot load " + file + ": " + e.Message);
				cache.Remove(path);
				return null;
			}
			finally
			{
				Engine.suspend--;
			}
		}

		static GameObject Build(JObject json, Transform parent, Prefab prefab)
		{
			var go = new GameObject((string)json["name"] ?? "GameObject");
			go.activeSelfValue = (bool?)json["active"] ?? true;
			go.layer = (int?)json["layer"] ?? 0;
			go.tag = (string)json["tag"] ?? "Untagged";
			go.isStatic = (bool?)json["isStatic"] ?? false;
			if (parent != null) go.transform.SetParent(parent, false);
			if (json["position"] != null) go.transform.localPosition = (Vector3)Read(json["position"], typeof(Vector3), prefab);
			if (json["rotation"] != null) go.transform.localEulerAngles = (Vector3)Read(json["rotation"], typeof(Vector3), prefab);
			if (json["scale"] != null) go.transform.localScale = (Vector3)Read(json["scale"], typeof(Vector3), prefab);
			var claimed = new HashSet<Component>();
			foreach (JObject c in json["components"] ?? new JArray())
			{
				var type = FindType((string)c["$type"], typeof(Component));
				var component = go.components.FirstOrDefault(x => x.GetType() == type && !claimed.Contains(x)) ?? go.AddComponent(type);
				claimed.Add(component);
				prefab.components.Add(new KeyValuePair<Component, JObject>(component, c));
			}
			foreach (JObject child in json["children"] ?? new JArray()) Build(child, go.transform, prefab);
			return go;
		}

		static Type FindType(string name, Type baseType)
		{
			if (name == null) throw new FormatException("missing \"$type\"");
			if (!types.TryGetValue(name, out var type))
			{
				var assemblies = AppDomain.CurrentDomain.GetAssemblies();
				type = assemblies.Select(a => a.GetType(name) ?? a.GetType("UnityEngine." + name)).FirstOrDefault(t => t != null)
					?? assemblies.Where(a => !a.FullName.StartsWith("System") && !a.FullName.StartsWith("Microsoft"))
						.SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); } })
						.FirstOrDefault(t => t.Name == name || t.FullName?.Replace('+', '.') == name);
				if (type != null) types[name] = type;
			}
			if (type == null || !baseType.IsAssignableFrom(type)) throw new FormatException("unknown type \"" + name + "\"");
			return type;
		}

		static void Populate(object target, JObject json, Prefab prefab)
		{
			var type = target.GetType();
			foreach (var p in json.Properties())
			{
				if (p.Name.StartsWith("$")) continue;
				var member = FindMember(type, p.Name);
				if (member == null)
				{
					Debug.LogWarning("Resources: " + type.Name + " has no field \"" + p.Name + "\"");
					continue;
				}
				try
				{
					if (member is FieldInfo f) f.SetValue(target, Read(p.Value, f.FieldType, prefab));
					else if (member is PropertyInfo pi) pi.SetValue(target, Read(p.Value, pi.PropertyType, prefab));
				}
				catch (Exception e)
				{
					Debug.LogWarning("Resources: " + type.Name + "." + p.Name + ": " + (e.InnerException ?? e).Message);
				}
			}
		}

		static MemberInfo FindMember(Type type, string name)
		{
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
			for (var t = type; t != null; t = t.BaseType)
			{
				var f = t.GetField(name, flags | BindingFlags.DeclaredOnly);
				if (f != null && !f.IsInitOnly) return f;
				var p = t.GetProperty(name, flags | BindingFlags.DeclaredOnly);
				if (p != null && p.CanWrite) return p;
			}
			return null;
		}

		static object Read(JToken token, Type type, Prefab prefab)
		{
			if (token.Type == JTokenType.Null) return type.IsValueType ? Activator.CreateInstance(type) : null;
			type = Nullable.GetUnderlyingType(type) ?? type;
			if (token is JObject o)
			{
				if (o["$ref"] != null) return Reference((string)o["$ref"], type, prefab);
				if (o["$res"] != null) return Load((string)o["$res"], typeof(Object).IsAssignableFrom(type) ? type : typeof(Object));
				var t = o["$type"] != null ? FindType((string)o["$type"], type) : type;
				if (typeof(GameObject).IsAssignableFrom(t) || typeof(Component).IsAssignableFrom(t)) throw new FormatException("a GameObject or component must be a $ref or $res");
				var value = typeof(Object).IsAssignableFrom(t) ? Blank(t, "") : Serialization.CreateInstance(t);
				if (t == typeof(Color) && o["a"] == null) o = new JObject(o) { ["a"] = 1 };
				Populate(value, o, prefab);
				return value;
			}
			if (token is JArray a)
			{
				if (type.IsArray)
				{
					var array = Array.CreateInstance(type.GetElementType(), a.Count);
					for (int i = 0; i < a.Count; i++) array.SetValue(Read(a[i], type.GetElementType(), prefab), i);
					return array;
				}
				var element = type.IsGenericType ? type.GetGenericArguments()[0] : typeof(object);
				var list = (IList)Activator.CreateInstance(type.IsInterface ? typeof(List<>).MakeGenericType(element) : type);
				foreach (var item in a) list.Add(Read(item, element, prefab));
				return list;
			}
			if (type.IsEnum) return token.Type == JTokenType.String ? Enum.Parse(type, (string)token, true) : Enum.ToObject(type, (long)token);
			return token.ToObject(type);
		}

		static object Reference(string path, Type type, Prefab prefab)
		{
			if (prefab == null) throw new FormatException("$ref outside a prefab");
			var t = path == "" || path == "." ? prefab.root.transform : prefab.root.transform.Find(path);
			if (t == null) throw new FormatException("no object at \"" + path + "\"");
			if (type == typeof(GameObject) || type == typeof(Object)) return t.owner;
			if (typeof(Component).IsAssignableFrom(type)) return t.owner.GetComponent(type);
			throw new FormatException("$ref to a " + type.Name);
		}

		// Unity's serializer never leaves a string, array, list or [Serializable] object field null
		static void FillSerializable(object target, int depth)
		{
			if (depth > 7) return;
			foreach (var f in Serialization.Fields(target.GetType()))
			{
				var ft = f.FieldType;
				if (typeof(Object).IsAssignableFrom(ft) || ft.IsValueType) continue;
				if (f.DeclaringType.Assembly == typeof(Object).Assembly) continue;
				var value = f.GetValue(target);
				if (value == null)
				{
					if (ft == typeof(string)) value = "";
					else if (ft.IsArray) value = Array.CreateInstance(ft.GetElementType(), 0);
					else if (ft.IsClass) value = Serialization.CreateInstance(ft);
					else continue;
					f.SetValue(target, value);
				}
				if (value is IList list)
				{
					foreach (var item in list) if (item != null && !(item is Object) && !(item is string) && !item.GetType().IsPrimitive) FillSerializable(item, depth + 1);
				}
				else if (!(value is string)) FillSerializable(value, depth + 1);
			}
		}

		static void FillPlaceholders(Component component, int depth)
		{
			if (depth > placeholderDepth) return;
			FillSerializable(component, 0);
			foreach (var f in Serialization.Fields(component.GetType()))
			{
				var ft = f.FieldType;
				if (!typeof(Object).IsAssignableFrom(ft) || ft == typeof(Object) || ft.IsAbstract || (object)f.GetValue(component) != null) continue;
				if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false) || f.IsDefined(typeof(HideInInspector), false)) continue;
				if (ft == typeof(Component) || ft == typeof(Behaviour) || ft == typeof(MonoBehaviour)) continue;
				if (ft == typeof(GameObject) || typeof(Component).IsAssignableFrom(ft))
				{
					var child = new GameObject(f.Name);
					child.transform.SetParent(component.transform, false);
					if (ft == typeof(GameObject)) f.SetValue(component, child);
					else if (ft == typeof(Transform)) f.SetValue(component, child.transform);
					else
					{
						f.SetValue(component, child.AddComponent(ft));
						foreach (var c in child.components.ToArray()) FillPlaceholders(c, depth + 1);
					}
				}
				else f.SetValue(component, Blank(ft, f.Name));
			}
		}
	}
}
