/*
 * On Escape, asks a question and, if confirmed, closes all windows and quits. It reacts only while
 * the window that was topmost at Start is still topmost.
 */
using UnityEngine;

public class ShowQuitQuestion : MonoBehaviourExt
{
	private Window currentWindow;
	
	public void Start()
	{
		currentWindow = Windows.GetLastWindow();
	}
	
	public void Update()
	{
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
			WindowsExt.ShowQuestion(() =>
			                     {
				Windows.CloseAllWindows();
				
				Application.Quit();
			}, null);
		}
	}
}
