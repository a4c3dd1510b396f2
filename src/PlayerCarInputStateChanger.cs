/*
 * Each frame mirrors whether the car is enabled into input event dispatch, resetting the stored
 * previous input whenever the car becomes enabled.
 */
using UnityEngine;

public class PlayerCarInputStateChanger : MonoBehaviour
{
    [SerializeField]
    private Car car;

    /// <summary>
    /// Unity editor callback that fills the car reference from the same object.
    /// </summary>
    private void Reset()
    {
        car = GetComponent<Car>();
    }

    void Update()
    {
        bool active = car.enabled;
        if (active != wasActive)
        {
            if (!wasActive)
            {
                InputController.ResetPreviousInputValue();
            }
        }
        InputController.SetEventDispatchActive(active);
        wasActive = active;
    }

    private bool wasActive = true;
}
