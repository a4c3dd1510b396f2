/*
 * Raises the player car's base height to the top of this collider when the car starts overlapping
 * it, and returns it to 0 when the overlap ends; hasCar makes each change happen once per
 * transition.
 */
using UnityEngine;
using ME;
using ME.MEMath;
using Bounds = ME.MEMath.Bounds;

[RequireComponent(typeof(ME.MECollider))]
public class RideableSurface : MonoBehaviour
{
    public MECollider collider;

    private bool hasCar;

    /// <summary>
    /// Unity editor callback that fills the collider reference.
    /// </summary>
    void Reset()
    {
        collider = GetComponent<MECollider>();
    }

    // Update is called once per frame
    void Update ()
	{
	    if (!RaceController.IsStarted())
	        return;

        if (RaceController.IsPaused())
	        return;

	    Car playerCar = PlayerCar.GetCar();

        if (playerCar.collider.Intersects(collider))
        {
            if (!hasCar)
            {
                hasCar = true;

                Bounds objectBounds = collider.GetBounds();
                // Top face: centre y 1 and extents 0.5 give height 1.5.
                playerCar.SetBaseHeight(objectBounds.center.y  + objectBounds.extents.y);
            }
        }
        else
        {
            if (hasCar)
            {
                hasCar = false;
                playerCar.SetBaseHeight(0.0f);
            }
        }
    }
}
