/*
 * Crash effect that stays until the race restarts or ends, then unsubscribes both handlers and
 * returns to the pool.
 */
using UnityEngine;

public class VFXPlayerCrash : VFXBase
{
    public override void OnInit()
    {
        RaceController.onRestart += OnRestart;
        RaceController.onEnd += OnRestart;
    }

    private void OnRestart()
    {
        RaceController.onRestart -= OnRestart;
        RaceController.onEnd -= OnRestart;
        Destroy();
    }
}
