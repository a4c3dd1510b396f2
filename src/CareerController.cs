/*
 * Drives the career map picker: a paged view over the career maps with arrows, dots and a panel.
 * The panel shows either the race content, a level lock, an offer lock or a coming-soon notice.
 * The selected page is stored in PlayerPrefs and clamped on each move. Move_INTERNAL calls
 * UpdateMapInfo, which sets the header and picture at once, then swaps panels after a short tween.
 * Only a fully unlocked map is written to Career.mapInfo, which the career race reads.
 */
using UnityEngine;

public class CareerController : MonoBehaviourExt {

    public UIAlpha contentAlpha;
    public UISprite backgroundBlack;
    public DotsGrid dots;
    public GameObject content;
    public LockedByLevel contentLocked;
    public GameObject commingSoon;
    public LockedByOffer offerLocked;
    public UIAlpha leftArrow;
    public UIAlpha rightArrow;
    public UITexture mapPicture;
    public UILabel mapHeader;
    public CareerUIGrid grid;

    private int mapsCount;
    /// <summary>
    /// Zero-based page index, mirrored in PlayerPrefs under Career.selectedIndex so the picker
    /// reopens on the last page.
    /// </summary>
    private int selectedIndex;

    public void Init() {

        selectedIndex = PlayerPrefs.GetInt("Career.selectedIndex", 0);
        mapsCount = Maps.GetCareerMapsCount();
        // With no maps the clamp in Move_INTERNAL would leave the index at -1, so nothing is set
        // up.
        if (mapsCount == 0) return;
        this.grid.Clear();
        this.dots.OnInit(this.mapsCount);
        // Forced, because the restored index equals the saved one and would otherwise be skipped;
        // forcing also draws without animation.
        this.Move_INTERNAL(true);
        
    }

	private void UpdateOpponent() {
	    
        this.grid.Init(Career.mapInfo.careerInfo);
        
    }

    void UpdateArrows() {
        if (selectedIndex == 0) {
            leftArrow.alpha = 0f;
        } else {
            leftArrow.alpha = 1f;
        }
        if (selectedIndex == mapsCount - 1) {
            rightArrow.alpha = 0f;
        } else {
            rightArrow.alpha = 1f;
        }
        this.dots.Select(this.selectedIndex);
    }

    public void MoveNext() {
        selectedIndex++;
        Move_INTERNAL(false);
    }

    public void MovePrev() {
        selectedIndex--;
        Move_INTERNAL(false);
    }

    void Move_INTERNAL(bool forced = false) {
        if (selectedIndex < 0) selectedIndex = 0;
        // Clamp to [0, mapsCount-1]. With 3 maps, MoveNext from index 2 gives 3, which is clamped
        // back to 2; that matches the saved index, so the call returns without redrawing.
        if (selectedIndex >= mapsCount) selectedIndex = mapsCount - 1;

        var prevIndex = PlayerPrefs.GetInt("Career.selectedIndex", 0);
        if (selectedIndex == prevIndex && forced == false) return;
        PlayerPrefs.SetInt("Career.selectedIndex", selectedIndex);

        UpdateMapInfo(Maps.GetMapInfoFromCareerIndex(selectedIndex), forced);
        UpdateArrows();
    }

	public void UpdateMapInfo(MapItemInfo mapInfo, bool forced = false) {
	    
        mapHeader.text = mapInfo.GetTitle();
        UITexture.SetTexture(mapPicture, mapInfo.GetPicture());
        var myLevel = UserData.GetLevel();
        var needLevel = mapInfo.info.careerInfo.needLevel;

        // Drops this picker's pending tweens so a quick second move cannot let the previous map's
        // completion callback swap in its panels.
        TweenerGlobal.instance.removeTweens(this);
		var time = forced == true ? 0f : 0.2f;
        // Not forced: fades the content out while sliding it toward Screen.height over 0.2 s, with
        // a second target back to 1.
        if (forced == false) TweenerGlobal.instance.addTween<UIAlpha>(this.contentAlpha, time, this.contentAlpha.alpha, 0f).tag(this).onUpdate((obj, value) => {

            if (obj != null) {
                
                obj.alpha = value;
                obj.transform.localPosition = Vector3.Lerp(new Vector3(0f, Screen.height, 0f), Vector3.zero, value);

            }

        }).addTarget(time, 1f);
        // Its start and end are both 0, so this tween only waits time seconds (none when forced)
        // before its onComplete chooses which panel to show.
        TweenerGlobal.instance.addTween<UIAlpha>(this.contentAlpha, time, 0f, 0f).tag(this).onComplete(_ => {
            
            if (mapInfo.comingSoon == true) {

                TweenerGlobal.instance.removeTweens(this.backgroundBlack);
                TweenerGlobal.instance.addTween<UISprite>(this.backgroundBlack, 0.3f, 0.8f, 0f).tag(this.backgroundBlack).onUpdate((obj, value) => {
                    if (obj != null) {
                        obj.alpha = value;
                    }
                });
                this.commingSoon.SetActive(true);
                this.contentLocked.gameObject.SetActive(false);
                this.content.SetActive(false);
                this.offerLocked.gameObject.SetActive(false);

            } else {

                TweenerGlobal.instance.removeTweens(this.backgroundBlack);
                TweenerGlobal.instance.addTween<UISprite>(this.backgroundBlack, 0.3f, this.backgroundBlack.alpha, 0.8f).tag(this.backgroundBlack).onUpdate((obj, value) => {
                    if (obj != null) {
                        obj.alpha = value;
                    }
                });
                this.commingSoon.SetActive(false);

                // The map is open if the player's level reaches the requirement or the map was
                // unlocked before. For example, level 7 with needLevel 10 stays locked unless it
                // was unlocked earlier.
                if (myLevel >= needLevel || UserData.IsMapUnlocked(RaceController.RaceType.Career, mapInfo.id) == true) {

                    this.contentLocked.gameObject.SetActive(false);
                    if (FreeStuff.IsCompleted(mapInfo.info.careerInfo.offerId) == false) {
                        
                        this.offerLocked.gameObject.SetActive(true);
                        this.content.SetActive(false);
                        // Completing the offer redraws this map along the animated path.
                        this.offerLocked.Init(mapInfo.info.careerInfo.offerId, () => this.UpdateMapInfo(mapInfo));

                    } else {
                        
                        this.offerLocked.gameObject.SetActive(false);
                        this.content.SetActive(true);
                        Career.mapInfo = mapInfo;
                        this.UpdateOpponent();

                    }

                } else {

                    this.offerLocked.gameObject.SetActive(false);
                    this.contentLocked.gameObject.SetActive(true);
                    this.content.SetActive(false);
                    // Unlocking saves the map as unlocked, so later visits pass the check above
                    // even below needLevel.
                    this.contentLocked.Init(needLevel, () => {
                        
                        UserData.SetMapUnlocked(RaceController.RaceType.Career, mapInfo.id);
                        this.UpdateMapInfo(mapInfo);

                    });

                }

            }

        });

    }

	public void StartRaceCareer() {

        // Players with no purchase get a banner first, and the race starts from its callback;
        // others start at once and the result is not used.
        if (Shop.IsAnyPurchase() == false) {

            var saveKey = "Banners.FinishScreenClosed";
            var value = PlayerPrefs.GetInt(saveKey, 0);
            value += 1;
            PlayerPrefs.SetInt(saveKey, value);

            Services.AdsSdkController.ShowBanner(
                () => RaceController.StartRace(RaceController.RaceType.Career)
            );

        } else if (RaceController.StartRace(RaceController.RaceType.Career) == true) {

        }

	}

}
