/*
 * Declares an empty Unity component with no fields or behavior of its own.
 */
using UnityEngine;

public class AdsPopupController : MonoBehaviour
{

}
