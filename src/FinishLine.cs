using UnityEngine;

// The mission's finish line: stands on the road where the player's mission distance (Car.totalDistance) will reach
// the finish. Mission distance grows with the visual speed, so the road distance left is worked out from it each frame.
public class FinishLine : MonoBehaviourExt
{
    private float finishDistance;

    public void Setup(int distance)
    {
        finishDistance = distance;
        gameObject.SetActive(true);
        Place();
    }

    private void LateUpdate()
    {
        if (!RaceController.IsStarting())
        {
            return;
        }
        Place();
    }

    private void Place()
    {
        Car player = PlayerCar.GetCar();
        if (player == null || player.roadBlock == null)
        {
            return;
        }

        // road distance per unit of mission distance: speedVisual is speed * normalSpeedVisual / normalSpeed
        float coefficient = Missions.GetDistanceCoefficient();
        float roadPerMission = player.normalSpeedVisual > 0f && coefficient > 0f
            ? player.normalSpeed / (player.normalSpeedVisual * coefficient)
            : 1f;
        float distance = player.distance + (finishDistance - player.totalDistance) * roadPerMission;

        RoadBlock roadBlock = player.roadBlock;
        while (distance > roadBlock.length && roadBlock.GetNextRoadBlock() != null)
        {
            distance -= roadBlock.length;
            roadBlock = roadBlock.GetNextRoadBlock();
        }
        while (distance < 0f && roadBlock.GetPreviousRoadBlock() != null)
        {
            roadBlock = roadBlock.GetPreviousRoadBlock();
            distance += roadBlock.length;
        }

        roadBlock.CalculateTransformByDistance(distance, transform);
    }
}
