/*
 * Initializes the profile screen's statistics grid, user, invite, social and achievement controls.
 * It re-initializes the invite-code button each time the window becomes active, and refreshes
 * every draggable panel's content one second after the window starts showing.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class ProfileWindowEvent : WindowEvent {
	public ProfileGridStatistic gridStatistic;

	public WUIDraggablePanel[] dragPanels;

	public ProfileUserControl user;
	public ProfileInviteCodeControl invite;
	public ProfileSocialControl social;
	public GridAchievements achievements;

	public InviteCodeInputButton inviteCodeInputButton;

	public override void OnInit() {
		gridStatistic.OnInit();

		user.Init();
		invite.Init();
		social.Init();

		inviteCodeInputButton.Init();

		achievements.OnInit();
	}

	public override void OnActive(Window window) {
		inviteCodeInputButton.Init();
	}

	public override void OnShowStart(Window window) {
		StartCoroutine(UpdateContent());
	}

	private IEnumerator UpdateContent() {
		yield return new WaitForSeconds(1.0f);

		foreach (WUIDraggablePanel dragPanel in dragPanels) {
			dragPanel.UpdateContent();
		}
	}
}
