using UnityEngine;

public class QuestionWindowEvent : WindowEvent {
	public UILabel text;

	private bool fired;

	public override void OnInit() {
		if (!fired) {
			text.text = Localization.Localize("Question.AreYouSure.Label");
		}
	}

	public override void OnInit(object fromObject) {
		string message = (string)fromObject;
		if (!string.IsNullOrEmpty(message)) {
			text.text = message;

			fired = true;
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
