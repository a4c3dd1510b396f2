/*
 * Keeps a static registry of the rewind point arrays of every enabled instance, added in OnEnable
 * and removed in OnDisable.
 */
using System.Collections.Generic;
using UnityEngine;

public class RoadBlockRewindPoints : MonoBehaviour
{
	public RoadBlock roadBlock;
	public RoadPoint[] roadPoints;

	private static List<RoadPoint[]> allRoadPoints = new List<RoadPoint[]>();

	public static void Clear()
	{
		allRoadPoints.Clear();
	}

	public static RoadPoint GetNearest(Car car)
	{
		RoadPoint result = new RoadPoint();
		var list = GetRoadPoints();

		foreach(var roadPointList in list)
		{
			foreach(var point in roadPointList)
			{
				// Keeps the last point in registry order whose signed distance to the car is
				// positive; point.distance is a fraction scaled by the block length. With none, a
				// new RoadPoint is returned.
				if(Car.GetSignedDistance(point.roadBlock, point.distance * point.roadBlock.length, car.roadBlock, car.distance) > 0.0f)
				{
					result = point;
				}
			}
		}

		return result;
	}
	
	public static List<RoadPoint[]> GetRoadPoints()
	{
		return allRoadPoints;
	}
	
	void OnEnable()
	{
		allRoadPoints.Add(roadPoints);
	}
	
	void OnDisable()
	{
		allRoadPoints.Remove(roadPoints);
	}
}
