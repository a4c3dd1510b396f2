/*
 * Window event whose parameterless initialization is empty and adds no behavior.
 */
using UnityEngine;

public class InformationWindowEvent : WindowEvent {

    public override void OnInit() {
    }
}
