/*
 * Closes the login window immediately if the FacebookInvite service is missing or already
 * authenticated. Otherwise OnLogin authenticates and, on success, opens the FacebookGraph window
 * and hides this one.
 */
using System;

using UnityEngine;

using ME;

public class FacebookLoginWindowEvent : WindowEvent
{
	//
	// Methods
	//
	public override void OnInit()
	{
		var facebookService = SocialService.GetService(SocialService.Type.FacebookInvite);
		if (facebookService == null || facebookService.IsAuthenticated() == true) this.GetWindow().Close();
	}
	
	public void OnLogin()
	{
		var facebook = SocialService.GetService(SocialService.Type.FacebookInvite);
		if (facebook != null) {
			facebook.Authenticate(() => {

				Windows.Show(Windows.Type.FacebookGraph);
				this.GetWindow().Hide(true);

			}, null);
		}
	}
}
