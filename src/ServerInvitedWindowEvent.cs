/*
 * Reports how many invited players earned the user a reward, showing the per-invite award
 * multiplied by that count.
 */
using UnityEngine;

public class ServerInvitedWindowEvent : WindowEvent {
	public UILabel caption;
	public Grid grid;

	public GameObject cashContainer;
	public GameObject goldContainer;
	public UILabel cash;
	public UILabel gold;
		
	public override void OnInit(object fromObject) {
		cashContainer.SetActive(false);
		goldContainer.SetActive(false);

		// Example: with count 3, a cash award of 100 shows 300. A count of zero or less hides the
		// window. Cash and gold are checked separately, so both can show.
		int count = (int)fromObject;
		if (count > 0) {
			caption.text = string.Format(Localization.Localize("ServerInvited.Caption.Label"), count);
		
			Cost invitedAward = Constants.User.INVITE_SERVER_AWARD;
			if (invitedAward.IsCash()) {
				cashContainer.SetActive(true);
				cash.text = Strings.FormatCost(invitedAward.cashValue * count);
			}

			if (invitedAward.IsGold()) {
				goldContainer.SetActive(true);
				gold.text = Strings.FormatCost(invitedAward.goldValue * count);
			}

			grid.UpdateGrid();
		} else {
			GetWindow().Hide();
		}
	}
}
