		
/// <summary>
/// Tracks brake-button holds in a static touchId shared by every instance: press-down stores -21
/// unless the race is paused, and release restores the idle value -10.
/// </summary>
public class BrakeButton : MonoBehaviourExt
{
	public UIEventListener button;

	static int touchId = -10;

	public void OnEnable()
	{
		button.onPress += OnPress;
	}

	public void OnDisable()
	{
		button.onPress -= OnPress;
	}

	public void OnInit()
	{
		touchId = -10;
	}

	public void OnPress(UnityEngine.GameObject go, bool state)
	{
		if (state)
			OnPressDown(-21, InputController.Side.Left);
		else 
			OnPressUp(-21);
	}

	private void OnPressDown(int touchId, InputController.Side side)
	{
		if (RaceController.IsPaused())
			return;
		
		if (side == InputController.Side.Left)
		{
			// Written through the class name because the parameter hides the static field.
			BrakeButton.touchId = touchId;
		}
	}

	private void OnPressUp(int touchId)
	{
		if (BrakeButton.touchId != touchId)
			return;
		BrakeButton.touchId = -10;
	}
}
