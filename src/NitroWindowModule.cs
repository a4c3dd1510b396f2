/*
 * Nitro HUD. It switches the Nitro system along with its own active state and initializes the
 * nitro button. While the module is enabled, it adds the time from every collected nitro boost to
 * Nitro.
 */
using UnityEngine;

public class NitroWindowModule : WindowModule {

	public NitroButton nitroButton;

	#region public

	public override string GetName() {
		
		return "NitroModule";

	}

	public override void SetActiveState(bool state) {
		
		base.SetActiveState(state);
		
		Nitro.SetActive(state);

	}
	
	public override void OnEnable() {
		
		base.OnEnable();
		
		NitroBoostController.onCollect += this.OnCollectBoost;

	}

	public override void OnDisable() {
		
		base.OnDisable();
		
		NitroBoostController.onCollect -= this.OnCollectBoost;

	}

	public override void OnInit() {
		
		this.nitroButton.OnInit();

	}

	void OnCollectBoost(int time) {
		
		Nitro.AddTime(time);

	}

	#endregion

}
