// Stand-in for the Unity engine: PlayerPrefs, kept in Application.persistentDataPath/playerprefs.json,
// a JSON object of key -> value (JSON integer = int, JSON float = float, JSON string = string).
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static Dictionary<string, object> prefs;

		static string FilePath => Path.Combine(Application.persistentDataPath, "playerprefs.json");

		static Dictionary<string, object> Prefs
		{
			get
			{
				if (prefs == null)
				{
					prefs = new Dictionary<string, object>();
					try
					{
						if (File.Exists(FilePath))
						{
							foreach (var p in JObject.Parse(File.ReadAllText(FilePath)).Properties())
							{
								switch (p.Value.Type)
								{
									case JTokenType.Integer: prefs[p.Name] = p.Value.Value<int>(); break;
									case JTokenType.Float: prefs[p.Name] = p.Value.Value<float>(); break;
									case JTokenType.String: prefs[p.Name] = p.Value.Value<string>(); break;
								}
							}
						}
					}
					catch (Exception e)
					{
						Debug.LogWarning("PlayerPrefs: damaged file " + FilePath + " ignored: " + e.Message);
						prefs.Clear();
					}
				}
				return prefs;
			}
		}

		static T Get<T>(string key, T defaultValue) => Prefs.TryGetValue(key, out var v) && v is T t ? t : defaultValue;

		public static int GetInt(string key, int defaultValue = 0) => Get(key, defaultValue);
		public static float GetFloat(string key, float defaultValue = 0f) => Get(key, defaultValue);
		public static string GetString(string key, string defaultValue = "") => Get(key, defaultValue);
		public static void SetInt(string key, int value) => Prefs[key] = value;
		public static void SetFloat(string key, float value) => Prefs[key] = value;
		public static void SetString(string key, string value) => Prefs[key] = value ?? "";
		public static bool HasKey(string key) => Prefs.ContainsKey(key);
		public static void DeleteKey(string key) => Prefs.Remove(key);
		public static void DeleteAll() => Prefs.Clear();

		public static void Save()
		{
			var json = new JObject();
			foreach (var kv in Prefs) json[kv.Key] = JToken.FromObject(kv.Value);
			try
			{
				var path = FilePath;
				File.WriteAllText(path + ".tmp", json.ToString(Formatting.Indented));
				if (File.Exists(path)) File.Delete(path);
				File.Move(path + ".tmp", path);
			}
			catch (Exception e)
			{
				Debug.LogError("PlayerPrefs: cannot save: " + e.Message);
			}
		}

		internal static void Reset()
		{
			prefs = null;
		}
	}
}
