/*
 * On-screen nitro button. Pressing and releasing it sets the global Nitro state. Nitro's progress
 * events drive a red or blue fill gauge, a blinking LED when the level is low, and the button
 * sprite. Subscriptions follow OnEnable and OnDisable; OnInit resets the shared touch id and the
 * LED state.
 */
using UnityEngine;
using ME;

public class NitroButton : MonoBehaviourExt 
{
	private const string normal = "Nitro";
	private const string pressed = "NitroPressed";

	/// <summary>
	/// the id of the press currently holding nitro, with -10 meaning none; this button's own
	/// presses use -20.
	/// </summary>
	public static int touchId = -10;

	public Tweener tweener;
	public UIEventListener button;
	public UISprite buttonSprite;
	public UISprite ledIndicator;
	public GameObject redContainer;
	public GameObject blueContainer;
	public UISprite redFill;
	public UISprite blueFill;

	private bool lastRedState;
	public void OnEnable()
	{
		Nitro.onProgressChanged += this.OnProgressChanged;
		Nitro.onEnd += this.OnNitroEnd;
		this.button.onPress += this.OnPress;
	}

	public void OnDisable()
	{
		Nitro.onProgressChanged -= this.OnProgressChanged;
		Nitro.onEnd -= this.OnNitroEnd;
		this.button.onPress -= this.OnPress;
	}

	public void OnInit()
	{
		NitroButton.touchId = -10;
		this.lastRedState = false;
	}

	public void OnPress(GameObject go, bool state)
	{
		if (state == true)
		{
			this.OnPressDown(-20, InputController.Side.Left);
		}
		else
		{
			this.OnPressUp(-20);
		}
	}

	private void OnPressDown(int touchId, InputController.Side side)
	{
		// a press while paused is ignored and touchId stays -10, so the following release also
		// returns early and leaves the state alone.
		if (RaceController.IsPaused() == true) return;

		if (side == InputController.Side.Left)
		{
			NitroButton.touchId = touchId;

			Nitro.SetState(Nitro.State.Pressed);
		}
	}

	private void OnPressUp(int touchId)
	{
		// a release only unpresses nitro if it comes from the same touch that pressed it.
		if (NitroButton.touchId != touchId) return;

		NitroButton.touchId = -10;

		Nitro.SetState(Nitro.State.Unpressed);
	}

	private void OnProgressChanged(float progress)
	{
		// low is 0.25 or less: 0.25 shows red and 0.26 shows blue.
		var isRed = progress <= 0.25f;
		if (this.lastRedState == false && isRed == true)
		{
			this.tweener.removeTweens(this);
			// the LED alpha swings between 0 and 1 every 0.3 s, repeating until progress leaves
			// the red range.
			this.tweener.addTween<UISprite>(this.ledIndicator, 0.3f, 0f, 1f).onUpdate((obj, value) => {
				if (obj != null) obj.alpha = value;
			}).reflect().repeat().tag(this);
			this.lastRedState = isRed;
		}
		else if (this.lastRedState == true && isRed == false)
		{
			this.tweener.removeTweens(this);
			this.ledIndicator.alpha = 0f;
			this.lastRedState = false;
		}
		this.redContainer.SetActive(isRed);
		this.blueContainer.SetActive(!isRed);

		this.redFill.fillAmount = progress;
		this.blueFill.fillAmount = progress;

		this.UpdateButton(Nitro.GetState(), isRed);
	}

	private void OnNitroEnd()
	{
		var progress = Nitro.GetProgress();
		
		var isRed = progress <= 0.25f;
		// passing the current touchId always satisfies the check in OnPressUp, so nitro is set
		// Unpressed even if no touch is being released.
		this.OnPressUp(NitroButton.touchId);

		this.UpdateButton(Nitro.GetState(), isRed);
	}

	private void UpdateButton(Nitro.State state, bool isRed)
	{
		if (state == Nitro.State.Pressed)
		{
			this.buttonSprite.spriteName = pressed;
		}
		else
		{
			this.buttonSprite.spriteName = normal;
		}
	}
}
