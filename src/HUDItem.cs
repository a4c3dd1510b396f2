/*
 * Keeps a HUD element over a world object. It projects the object's position plus offset through
 * one camera and places the element at the same viewport point in the HUD camera. This runs every
 * LateUpdate, in edit mode too, and records whether the point is on screen for IsVisible.
 */
using UnityEngine;

[ExecuteInEditMode]
public class HUDItem : MonoBehaviourExt
{
  public Transform fixedToObject;
  public Camera alignToCamera;
  public Camera hudCamera;
  public Vector3 offset;
  private bool isVisible = true;
  private Vector3 realPosition = Vector3.zero;

  // Functions
  public bool IsVisible()
  {
    return fixedToObject != null && isVisible;
  }

  private void SetVisible(bool state)
  {
    isVisible = state;
  }

  public Vector3 GetPosition()
  {
    return realPosition;
  }

  public void SetPosition(Vector3 position)
  {
    transform.localPosition = position;
  }

  public void Reposition()
  {
    if (fixedToObject != null && alignToCamera != null && hudCamera != null)
    {
      Vector3 oldPos = fixedToObject.position + offset;

      Vector3 newPos = alignToCamera.WorldToViewportPoint(oldPos);
      // Visible only when the point is in front of the camera (z > 0) and strictly inside the
      // viewport; a point at x = 1.2 counts as off screen.
      bool newVisible = (newPos.z > 0.0f &&
        newPos.x > 0.0f && newPos.x < 1.0f &&
        newPos.y > 0.0f && newPos.y < 1.0f);

      if (isVisible != newVisible)
      {
        SetVisible(newVisible);
      }

      transform.position = hudCamera.ViewportToWorldPoint(newPos);

      // Local z is flattened to 0 so the element stays in the HUD's plane; GetPosition returns
      // this flattened value.
      newPos = transform.localPosition;
      newPos.z = 0.0f;
      transform.localPosition = newPos;
      realPosition = newPos;
    }
  }

  public void LateUpdate()
  {
    Reposition();
  }
}
