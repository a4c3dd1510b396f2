/*
 * Runs a two-step new-user flow: a name tab, then an optional invite-code tab, each a Tab whose
 * container is toggled by Show and Hide with virtual hooks. OnInit turns the loader on, sets up
 * both tabs and shows the name tab. OnShowStart asks the server whether invite codes are enabled,
 * turns the invite tab on only for an OK reply, and then hides the loader. OnSaveUserInfo checks
 * the name and then either moves to the invite tab or closes the window. OnSaveInviteCode applies
 * the code before granting the award and closing.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class NewUserWindowEvent : WindowEvent {
	/// <summary>
	/// Init hides the tab before OnInit, so each tab starts with its container off and OnHide runs
	/// once during setup. For UserInfo, this saves the current field text as the user name before
	/// userControl.Init runs.
	/// </summary>
	[Serializable]
	public class Tab {
		public GameObject container;

		public void Init() {
			Hide();

			OnInit();
		}
		public virtual void OnInit() { }

		public void Hide() {
			container.SetActive(false);

			OnHide();
		}
		public virtual void OnHide() { }

		public void Show() {
			container.SetActive(true);

			OnShow();
		}
		public virtual void OnShow() { }

		/// <summary>
		/// Subclasses call onSuccess or onFailed when their check finishes. The base does neither,
		/// so a caller waiting on it gets no callback.
		/// </summary>
		public virtual void Check(Action onSuccess, Action onFailed) { }
	}

	[Serializable]
	public class UserInfo : Tab {
		public ProfileUserControl userControl;
		public GameObject incorrectContainer;

		public GameObject facebookContainer;

		public override void OnInit() {
			userControl.Init();

			incorrectContainer.SetActive(false);
		}

		/// <summary>
		/// Saves whatever name is in the field each time the tab is hidden, including the hide
		/// inside Init.
		/// </summary>
		public override void OnHide() {
			UserData.SetUserName(userControl.userName.text);
		}

		/// <summary>
		/// An empty or whitespace-only name is replaced by Player, so this check never fails and
		/// onFailed is not called.
		/// </summary>
		public override void Check(Action onSuccess, Action onFailed) {
			if (string.IsNullOrEmpty(userControl.userName.text.Trim())) {
				userControl.userName.text = "Player";
			}

			if (onSuccess != null) onSuccess();
		}
	}

	[Serializable]
	public class InviteInfo : Tab {
		/// <summary>
		/// Set by the window from the server reply, and read by OnSaveUserInfo to decide whether
		/// this tab is shown.
		/// </summary>
		public bool active;
		public ProfileInviteCodeAccept inviteCode;
		public GameObject incorrectContainer;
		public UILabel goldAward;
		public UILabel cashAward;

		public Loader loader;

		public override void OnInit() {
			inviteCode.Init();

			loader.Hide();

			incorrectContainer.SetActive(false);

			Cost award = Constants.User.INVITE_SUCCESS_AWARD;
			goldAward.text = Strings.FormatCost(award.goldValue);
			cashAward.text = Strings.FormatCost(award.cashValue);
		}

		public override void OnShow() { }

		public override void Check(Action onSuccess, Action onFailed) {
			// Each check clears the old error first. A blank code fails at once, without a request
			// and without showing the loader.
			incorrectContainer.SetActive(false);

			string code = inviteCode.input.text.Trim();
			
			if (string.IsNullOrEmpty(code)) {
				incorrectContainer.SetActive(true);

				if (onFailed != null) onFailed();

				return;
			}

			loader.Show();

			// Codes starting with Z4 are handled locally: gift item 16 is applied and success is
			// reported without contacting the server.
			if (code.Length >= 2) {
				string part = code.Substring(0, 2);
				if (part == "Z4") {
					GoogleAnalytics.SocialEvents.OnEnterSpecialCode(code);

					ShopInfo.SpecialItem item = Shop.GetGiftItem(16);
					item.Do();
					loader.Hide();

					if (onSuccess != null) onSuccess();

					return;
				}
			}

			// Other codes go to the server. On failure, the field is cleared and the error is
			// shown so the player can retry.
			ServerCommon.ApplyInviteCode(code, (friendInfo) => {
				loader.Hide();

				if (onSuccess != null) onSuccess();
			}, () => {
				loader.Hide();

				incorrectContainer.SetActive(true);

				inviteCode.input.text = string.Empty;

				if (onFailed != null) onFailed();
			}, true);
		}
	}

	public UserInfo userInfo;
	public InviteInfo inviteInfo;

	public GameObject loader;

	public override void OnInit() {
		loader.SetActive(true);

		// Stays false until CheckInviteCode gets an OK reply, so a slow or failed request means
		// the invite tab is skipped.
		inviteInfo.active = false;

		userInfo.Init();
		inviteInfo.Init();
		
		userInfo.Show();
	}

	public override void OnShowStart(Window window) {
		StartCoroutine(CheckInviteCode(() => {
			loader.SetActive(false);
		}));
	}

	/// <summary>
	/// An empty reply, and any reply other than OK after trimming, both leave the invite tab off.
	/// The callback runs in every case.
	/// </summary>
	private IEnumerator CheckInviteCode(Action callback) {
		var downloads = new WWW("http://studio.example/rs2/invitecode");
		
		yield return downloads;
		while (!downloads.isDone) {
			yield return false;
		}

		if (string.IsNullOrEmpty(downloads.text)) {
			inviteInfo.active = false;

			callback();

			yield break;
		}

		if (downloads.text.Trim() == "OK") {
			inviteInfo.active = true;
		} else {
			inviteInfo.active = false;
		}

		callback();
	}

	public void FacebookLogin() {
		// Chains the authenticate, photo and name requests. The failure callbacks are empty, so a
		// failed step leaves the Facebook container visible and the name unchanged.
		ME.SocialService.FacebookSocialService facebook = ME.SocialService.GetService(ME.SocialService.Type.FacebookInvite) as ME.SocialService.FacebookSocialService;
		if (facebook != null) {
			facebook.Authenticate(() => {
				facebook.TakePhoto((small, large) => {
					facebook.GetUserName(username => {
						userInfo.userControl.ApplyInfo(username, small, large);
						userInfo.facebookContainer.SetActive(false);
					}, () => {
					});
				}, () => {
				});
			}, () => {
			});
		}
	}

	public void OnSaveUserInfo() {
		userInfo.Check(() => {
			userInfo.Hide();

			if (inviteInfo.active) {
				inviteInfo.Show();
			} else {
				OnSkipInviteCode();
			}
		}, () => {
		});
	}

	public void OnSkipInviteCode() {
		WindowsExt.ShowLockLoading(5f);

		GetWindow().Hide(1.0f);
	}

	public void OnSaveInviteCode() {
		inviteInfo.Check(() => {
			InviteCode.GetAward();

			Window.ManualEvent windowEvent = GetWindow().GetEvent("OnInviteCodeSuccess");
			if (windowEvent != null) windowEvent.Raise();

			WindowsExt.ShowLockLoading(5f);

			GetWindow().Hide();
		}, () => {
		});
	}
}
