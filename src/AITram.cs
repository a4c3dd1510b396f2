/*
 * Declares an AICar subclass with no members beyond those of AICar.
 */
using UnityEngine;

public class AITram : AICar
{

}
