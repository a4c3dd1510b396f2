/*
 * Opens the configured window on click, or on Escape when worksOnEsc is set and the window that
 * was topmost at Start is still topmost. When hideCurrent is set, the current topmost window is
 * hidden first. clicked blocks repeated opens until the opened window starts hiding.
 */
using UnityEngine;

public class ShowWindowOnClick : MonoBehaviourExt
{
	public Windows.Type show;
	public bool hideCurrent = true;
	public bool worksOnEsc = false;
	
	private bool clicked = false;
	
	private Window currentWindow;
	
	
	public void Start()
	{
		currentWindow = Windows.GetLastWindow();
	}
	
	public void Update()
	{
		if (worksOnEsc == false)
		{
			return;
		}
		
		if (currentWindow == null)
		{
			return;
		}
		
		Window lastWindow = Windows.GetLastWindow();
		
		if (currentWindow != lastWindow)
		{
			return;
		}
		
		if (Input.GetKeyUp(KeyCode.Escape))
		{
			OnClick();
		}
	}
	
	public void OnClick()
	{
		if (clicked)
		{
			return;
		}

		clicked = true;

		if (hideCurrent)
		{
			Window window = Windows.GetLastWindow();
			if (window != null)
			{
				window.Hide();
			}
		}

		Window windowToShow = Windows.Show(show);
		windowToShow.OnHideStart += OnHideStart;
	}

	private void OnHideStart(Window window)
	{
		window.OnHideStart -= OnHideStart;

		// The handler unsubscribes first. If this component has since been destroyed, Unity's null
		// comparison is true and the flag is left alone.
		if (this == null)
		{
			return;
		}

        clicked = false;
	}
}
