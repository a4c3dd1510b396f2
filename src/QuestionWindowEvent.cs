/*
 * A yes/no dialog showing either a passed message or a default localized question. OnYes only
 * raises the window's OnYes event, while OnNo raises OnNo and also hides the window.
 */
using UnityEngine;

public class QuestionWindowEvent : WindowEvent {
	public UILabel text;

	private bool hasMessage;

	public override void OnInit() {
		if (!hasMessage) {
			text.text = Localization.Localize("Question.AreYouSure.Label");
		}
	}

	public override void OnInit(object fromObject) {
		// A null or empty message leaves hasMessage false, so OnInit() writes the default label. A
		// non-string argument makes the cast throw.
		string message = (string)fromObject;
		if (!string.IsNullOrEmpty(message)) {
			text.text = message;

			hasMessage = true;
		}
	}
	
	public void OnYes() {
		Window.ManualEvent windowEvent = GetWindow().GetEvent("OnYes");
		if (windowEvent != null) windowEvent.Raise();
	}

	public void OnNo() {
		Window.ManualEvent windowEvent = GetWindow().GetEvent("OnNo");
		if (windowEvent != null) windowEvent.Raise();

		GetWindow().Hide();
	}
}
