/*
 * Adds no behavior to the base window event.
 */
using UnityEngine;

public class SettingsWindowEvent : WindowEvent {
}
