/*
 * Drives the free-ride map picker: the selected index is saved in PlayerPrefs, the arrows step it,
 * and each change redraws the map page with a fade. After its tween, UpdateMapInfo decides whether
 * the page shows coming soon, a level lock, an offer lock or the playable content. Only the
 * playable case sets FreeRide.mapInfo and the opponent, which the race start later reads. Unlock
 * callbacks call UpdateMapInfo again to refresh the page.
 */
using UnityEngine;
public class FreeRideController : MonoBehaviourExt
{
	public ShopTopsOnClick tops;
	public UIAlpha contentAlpha;
	public UISprite backgroundBlack;
	public DotsGrid dots;
	public GameObject content;
	public LockedByLevel contentLocked;
	public GameObject commingSoon;
	public LockedByOffer offerLocked;
	public FreeRideLastGames lastGames;

	public UIAlpha leftArrow;
	public UIAlpha rightArrow;
	public UITexture mapPicture;
	public UILabel mapHeader;
	public FreeRideOpponentItem opponent;
	private int mapsCount;
	private int selectedIndex;

	public void Init()
	{
		// Init uses forced mode so the saved map is drawn even though the index equals the saved
		// value; with zero maps nothing is drawn.
		selectedIndex = PlayerPrefs.GetInt("FreeRide.selectedIndex", 0);
		mapsCount = Maps.GetFreeRideMapsCount();
		if(mapsCount == 0) return;
		dots.OnInit(mapsCount);
		Move_INTERNAL(true);
	}
	private void UpdateOpponent()
	{
		int currentCarId = UserData.GetCurrentCar();
		ServerCommon.PlayerInfo playerInfo = UserData.GetFreeRideOpponent(FreeRide.mapInfo.id, currentCarId, 1);
		opponent.Init(playerInfo);
		FreeRide.opponent = playerInfo;
	}
	private void UpdateArrows()
	{
		if(selectedIndex == 0) 
			leftArrow.alpha = 0;
		else 
			leftArrow.alpha = 1;
		
		// With a single map both checks hit, hiding both arrows.
		if(selectedIndex == mapsCount - 1) 
			rightArrow.alpha = 0;
		else 
			rightArrow.alpha = 1;

		dots.Select(selectedIndex);
	}
	public void MoveNext()
	{
		selectedIndex++;
		Move_INTERNAL();
	}
	public void MovePrev()
	{
		selectedIndex--;
		Move_INTERNAL();
	}

	void Move_INTERNAL(bool forced = false)
	{
		// Clamping before comparing with the saved index means a press past either end restores
		// the same index and returns without redrawing, e.g. MoveNext on the last map.
		if(selectedIndex < 0) selectedIndex = 0;
		if(selectedIndex >= mapsCount) selectedIndex = mapsCount - 1;
		int savedIndex = PlayerPrefs.GetInt("FreeRide.selectedIndex", 0);
		if(selectedIndex == savedIndex && !forced) return;
		PlayerPrefs.SetInt("FreeRide.selectedIndex", selectedIndex);
		UpdateMapInfo(Maps.GetMapInfoFromFreeRideIndex(selectedIndex), forced);
		UpdateArrows();
	}

	public void UpdateMapInfo(MapItemInfo mapInfo, bool forced = false)
	{
		mapHeader.text = mapInfo.GetTitle();
		UITexture.SetTexture(mapPicture, mapInfo.GetPicture());

		int myLevel = UserData.GetLevel();
		int needLevel = mapInfo.info.freeRideInfo.needLevel;

		// Forced redraws use zero duration so the page appears at once on Init.
		float time = forced ? 0: 0.2f;
		if(!forced)
		{
			// Cancels tweens tagged with this controller, including the pending completion tween
			// of an earlier call, so quick arrow presses apply only the latest map.
			TweenerGlobal.instance.removeTweens(this);

			TweenerGlobal.instance.addTween(contentAlpha, time, contentAlpha.alpha, 0f)
				.onUpdate(delegate(UIAlpha obj, float value)
				          {
							if(obj != null)
							{
					          	obj.alpha = value;
								// The value drives both alpha and a slide: at 0 the content sits a
								// screen height up, and at 1 it is back at its origin.
								obj.transform.localPosition = Vector3.Lerp(new Vector3(0f, Screen.height, 0f), Vector3.zero, value);
							}
		          		})
				.tag(this)
				.addTarget(time, 1.0f);
		}

		// A tween from 0 to 0 that only waits out the fade; its completion applies the new page
		// state.
		TweenerGlobal.instance.addTween(contentAlpha, time, 0f, 0f)
		.tag(this)
		.onComplete(delegate(UIAlpha obj) {
			if(mapInfo.comingSoon)
			{
				TweenerGlobal.instance.removeTweens(backgroundBlack);
				TweenerGlobal.instance.addTween(backgroundBlack, 0.3f, 0.8f, 0.0f)
					.tag(backgroundBlack)
					.onUpdate(delegate(UISprite sprite, float value) {
						if(sprite != null)
						{
							sprite.alpha = value;
						}
					});
				commingSoon.SetActive(true);
				contentLocked.gameObject.SetActive(false);
				content.SetActive(false);
				offerLocked.gameObject.SetActive(false);
			}
			else
			{
				TweenerGlobal.instance.removeTweens(backgroundBlack);
				TweenerGlobal.instance.addTween(backgroundBlack, 0.3f, backgroundBlack.alpha, 0.8f)
					.tag(backgroundBlack)
					.onUpdate(delegate(UISprite sprite, float value) {
						if(sprite != null)
						{
							sprite.alpha = value;
						}
					});
				commingSoon.SetActive(false);
				// The levels were read when UpdateMapInfo was called; a map unlocked explicitly
				// passes regardless of level.
				if(myLevel >= needLevel || UserData.IsMapUnlocked(RaceController.RaceType.FreeRide, mapInfo.id))
				{
					contentLocked.gameObject.SetActive(false);
					if(!FreeStuff.IsCompleted(mapInfo.info.freeRideInfo.offerId))
					{
						offerLocked.gameObject.SetActive(true);
						content.SetActive(false);
						offerLocked.Init(mapInfo.info.freeRideInfo.offerId, delegate() {
							UpdateMapInfo(mapInfo);
						});
					}
					else
					{
						offerLocked.gameObject.SetActive(false);
						content.SetActive(true);
						// Set before UpdateOpponent, which reads FreeRide.mapInfo.id.
						FreeRide.mapInfo = mapInfo;
						tops.Init(RaceController.RaceType.FreeRide, mapInfo.id);
						UpdateOpponent();
						lastGames.OnInit();
					}
				}
				else
				{
					offerLocked.gameObject.SetActive(false);
					contentLocked.gameObject.SetActive(true);
					content.SetActive(false);

					contentLocked.Init(needLevel, delegate() {
						UserData.SetMapUnlocked(RaceController.RaceType.FreeRide, mapInfo.id);
						UpdateMapInfo(mapInfo);
					});
				}
			}
		});
	}

	public void StartRaceFreeRide()
	{
		RaceController.StartRace(RaceController.RaceType.FreeRide);
	}
}
