/*
 * Measures the frame rate and turns it into graphics settings. Start runs the check only while the
 * saved flag is unset, and caps the target frame rate at 30. Update counts frames each second and
 * keeps a running average. After the sample limit, SetChecked maps that average to effect and
 * physics levels and saves the flag, so Checked returns true afterwards.
 */
using UnityEngine;

public class FPSQualityChecker : MonoBehaviourExt
{
	public int fps;
	public int avgFps;
	private float allFps;

	private bool started;
	private int counter;
	private int times;
	private float timer = 0.0f;
	public int checkTimes = 30;

	public void Start()
	{
		started = !FPSQualityChecker.Checked();
		if(started)
		{
			Application.targetFrameRate = 30; 
		}
	}
	
	public void Update()
	{
		if(!started) return;
		counter++;
		this.timer += Time.deltaTime;
		if(this.timer >= 1.0f)
		{
			this.timer--;
			times++;
			int count = counter;
			allFps += count;
			avgFps = Mathf.RoundToInt(allFps / times);
			fps = count;
			counter = 0;
			// Strictly greater, so with checkTimes 30 the average covers 31 one-second samples.
			if(times > checkTimes)
			{
				started = false;
				FPSQualityChecker.SetChecked(avgFps);
			}
		}
	}

	public static void SetChecked(int fps)
	{
		float visualEfects = 0.1f;
		float physics = 0.0f;
		float quality = 1.0f;
		bool videoRecord = false;
		// Example: an average of 22 lands in the below-25 band, giving visual effects 0.5 and
		// physics 1.0.
		if(fps < 15)
		{
			visualEfects = 0.1f;
			physics = 0.0f;
		}
		else if(fps < 20)
		{
			visualEfects = 0.1f;
			physics = 0.5f;
		}
		else if(fps < 25)
		{
			visualEfects = 0.5f;
			physics = 1.0f;
		}
		else if(fps < 30)
		{
			visualEfects = 0.9f;
			physics = 1.0f;
		}
		else
		{
			visualEfects = 1.0f;
			physics = 1.0f;
		}

		PlayerPrefs.SetInt("FPSQualityChecker.Fired", 1);
		Settings.SetVideoRecordingState(videoRecord);
		Settings.SetVisualEffects(visualEfects);
		Settings.SetPhysics(physics);
		Settings.SetGraphicsScreenQuality(quality, false);
	}

	public static bool Checked()
	{
		return PlayerPrefs.GetInt("FPSQualityChecker.Fired", 0) == 1;
	}
}
