/*
 * Declares an AICar subclass that adds no members of its own.
 */
using UnityEngine;

public class AIDefaultCar : AICar
{
}
