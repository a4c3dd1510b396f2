/*
 * Serialized list pairing each preset type with a length; it holds no logic.
 */
using UnityEngine;

public class PresetsPreferences : ScriptableObject {

	[System.Serializable]
	public class PresetType {
		public enum Type
		{
			DefaultCar,
			Truck,
			Springboard,
			Tram
		}

		public Type type;
		public float length;
	}

	public PresetType[] types;
}
