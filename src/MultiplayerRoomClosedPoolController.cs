/*
 * Shows a short-lived list of finished multiplayer rooms while not in a game. Each room-completed
 * event adds a copy of the source item to the grid, fades the header in, and starts a coroutine
 * that removes that item two seconds later. The event is handled only while the component is
 * enabled. activeCount counts items still on screen, so the header fades out only when the last
 * one leaves. allCount only grows and is used to name items.
 */
using ME;
using I2.Loc;
using UnityEngine;
using System.Collections;

public class MultiplayerRoomClosedPoolController : WindowEvent {
	
	public UIAlpha header;
	public Grid grid;
	public MultiplayerGameItem source;
	
	/// <summary>
	/// Number of items still waiting for their removal coroutine; the header fades out when this
	/// returns to zero.
	/// </summary>
	private int activeCount = 0;
	/// <summary>
	/// Total items ever added. It is never decremented, so each name it produces is distinct.
	/// </summary>
	private int allCount = 0;

	public void OnEnable() {

		Multiplayer.onRoomCompleted += this.OnRoomCompleted;

	}

	public void OnDisable() {

		Multiplayer.onRoomCompleted -= this.OnRoomCompleted;

	}

	public override void OnInit() {
		
		this.header.alpha = 0f;

	}

	private void OnRoomCompleted(ServerCommon.RoomItem roomInfo) {

		if (Multiplayer.GetMultiplayerState() == Multiplayer.MultiplayerState.InGame) {

			return;

		}

		++this.activeCount;
		++this.allCount;

		var item = GameObject.Instantiate<MultiplayerGameItem>(this.source);
		item.SetParent(this.grid.transform);
		// With allCount 7 the name is "Item00007", because the "00000" format pads to five digits.
		item.name = "Item" + this.allCount.ToString("00000");
		item.Init(roomInfo.opponent, roomInfo.my);
		this.grid.AddGridItem(item.transform);
		this.grid.UpdateGrid();
		// Removing tweens tagged with this first stops a running fade-out from competing with the
		// fade-in. Starting from the current alpha avoids a jump.
		TweenerGlobal.instance.removeTweens(this);
		TweenerGlobal.instance.addTween(this.header, 0.5f, this.header.alpha, 1f).tag(this).onUpdate(setHeaderAlpha);

		StartCoroutine(this.DestroyItem(item));

	}

	/// <summary>
	/// The null check stops the tween from writing alpha into a header that no longer exists.
	/// </summary>
	private static System.Action<UIAlpha, float> setHeaderAlpha = (obj, val) => { if (obj != null) obj.alpha = val; };

	private IEnumerator DestroyItem(MultiplayerGameItem item) {
		
		yield return new WaitForSeconds(2f);
		--this.activeCount;

		// Example: two rooms finish one second apart. The first removal leaves the count at 1, so
		// the header stays. The second brings it to 0 and fades the header out.
		if (this.activeCount == 0) {
			
			TweenerGlobal.instance.removeTweens(this);
			TweenerGlobal.instance.addTween(this.header, 0.5f, this.header.alpha, 0f).tag(this).onUpdate(setHeaderAlpha);

		}

		this.grid.HideGridItem(item.transform, () => {

			this.grid.RemoveGridItem(item.transform);
			GameObject.Destroy(item.gameObject);
			this.grid.UpdateGrid();

		});

	}

}
