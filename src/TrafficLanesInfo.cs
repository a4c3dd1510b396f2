/*
 * Describes road lanes in order across the road and derives lane centre positions from their
 * widths, with zero at the road's middle.
 */
using UnityEngine;

public class TrafficLanesInfo : ScriptableObject {
	[System.Serializable]
	public class TrafficLane {
		public float shift;
		public float speed;
		public float width;
		public bool reverse;
		
		[HideInInspector]
		public TrafficLane leftLane;
		[HideInInspector]
		public TrafficLane rightLane;
		
		public override string ToString ()
		{
			return string.Format ("{0} {1} {2} {3}", shift, speed, width, reverse);
		}
	}
	
	public TrafficLane[] lanes;
	public float offroadWidth = 2f;
	
	public int GetCount()
	{
		return lanes.Length;
	}
	
	public float GetLaneWidth(int index)
	{
		return lanes[index].width;
	}
	
	public float GetTotalLength()
	{
		float result = 0;
		for(int i = 0, c = GetCount(); i < c; i++)
		{
			result += GetLaneWidth(i);
		}
		return result;
	}
	
	public float GetShift(int index, bool addHalf = true)
	{
		float result = 0;
		for(int i = 0; i < index; i++)
		{
			result += GetLaneWidth(i);
		}
		if(addHalf)
		{
			result += GetLaneWidth(index) * 0.5f;
		}
		// Offsets are measured from the road centre: widths 3, 3, 4 give a total of 10, so lane 1
		// centres at 3 + 1.5 - 5 = -0.5, or its starting edge at -2 when addHalf is false.
		return result - GetTotalLength () * 0.5f;
	}
	
	public bool IsLaneReverse(int index)
	{
		return lanes[index].reverse;
	}
	
	public float GetLaneSpeed(int index)
	{
		return lanes[index].speed;
	}
	
	public float GetOffRoadWidth()
	{
		return offroadWidth;
	}
}
