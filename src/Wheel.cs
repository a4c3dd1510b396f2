/*
 * Scene component with an Awake callback and a static Reset, both with empty bodies.
 */
using UnityEngine;

public class Wheel : MonoBehaviourExt
{
    #region Methods
    public void Awake()
    {
    }

    #endregion

    #region static
    public static void Reset()
    {
    }
    #endregion
}
