/*
 * Pauses the race while the window shows and resumes it once hiding ends. Quitting either plays
 * the success effect and ends a completed free-ride or multiplayer race, or resumes and quits the
 * game event.
 */
using UnityEngine;

public class PauseGameWindowEvent : WindowEvent {

    public override void OnInit() {
    }

    public override void OnShowStart(Window window) {
        RaceController.Pause(true);
    }

    public override void OnHideEnd(Window window) {
        RaceController.Resume(true);
    }

    public void OnQuit() {
        if(RaceController.GetFreeRideOrMultiplayerCompletedState()) {
            RaceController.Pause(false);
            CrashVisual.PlaySuccess(()=>{ RaceController.EndRace(RaceController.EndType.SuccessFreeRideOrMultiplayer); });
        } else {
            RaceController.Resume(false);
            GameEventsController.Quit(false);
        }
    }
}
