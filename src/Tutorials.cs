using UnityEngine;

public static class Tutorials
{
    public static void ResetAll()
    {
        PlayerPrefs.SetInt("Temp.Friends.TutorialTip", 0);
        PlayerPrefs.SetString("Temp.Friends.TutorialTip.Text", string.Empty);
        PlayerPrefs.SetInt("FreeRideTipCounter", 0);
        PlayerPrefs.Save();
    }
}
