/*
 * Declares an AICar subclass; all its behaviour comes from AICar.
 */
using UnityEngine;

public class AITruck : AICar
{

}
