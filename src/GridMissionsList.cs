/*
 * Drives the mission map carousel, with one page per mission map plus arrows and dots. For the
 * selected map it shows either the content or one of four blocking panels: coming soon, previous
 * map unfinished, level too low, or offer not done. The selected index is saved in PlayerPrefs:
 * Init restores it, Move_INTERNAL clamps and stores it, and UpdateMapInfo fades the content and
 * switches the panels. Unlock callbacks from the level and offer panels call UpdateMapInfo again
 * to refresh the page.
 */
using UnityEngine;

public class GridMissionsList : MonoBehaviourExt {

    public UIAlpha contentAlpha;
    public UISprite backgroundBlack;

    public DotsGrid dots;
    public GameObject content;
    public LockedByLevel contentLocked;
    public GameObject commingSoon;
    public LockedByOffer offerLocked;
    public LockedByPreviousMap mapLocked;
    public GridMissionsComplexityLevel complexityGrid;
    public GridMapsMissionItems itemsGrid;
    public UIAlpha leftArrow;
    public UIAlpha rightArrow;
    public UITexture mapPicture;
    public UILabel mapHeader;

    private int mapsCount;
    private int selectedIndex;
    private bool showNextMap;

    public void Init(bool showNextMap) {

        // showNextMap is cleared first and set again only when the mission just played is the last
        // one on a fully completed easy map.
        this.showNextMap = false;
        this.selectedIndex = PlayerPrefs.GetInt("Missions.selectedIndex", 0);
        this.mapsCount = Maps.GetMissionsMapsCount();
        // With no maps nothing is drawn, which also stops Move_INTERNAL from clamping to index -1.
        if (this.mapsCount == 0) return;

        this.dots.OnInit(this.mapsCount);

        if (Missions.mapInfo != null && Missions.itemInfo != null) {
            if (Missions.mapInfo.IsAllMissionsCompleted(0) == true) {
                if (Missions.mapInfo.IsLastMission(Missions.itemInfo.id, 0) == true) {

                    this.showNextMap = showNextMap;

                }
            }
        }

        // forced draws the saved page instantly, even though its index equals the stored one.
        this.Move_INTERNAL(true);

        // Moving on here shows the next map with the animated transition.
        if (this.showNextMap == true) this.MoveNext();

    }

    /// <summary>
    /// The arrows hide at the ends; for example, with 3 maps, index 0 hides the left arrow and
    /// index 2 hides the right.
    /// </summary>
    private void UpdateArrows() {

        if (this.selectedIndex == 0) {

            this.leftArrow.alpha = 0f;

        } else {

            this.leftArrow.alpha = 1f;

        }

        if (this.selectedIndex == this.mapsCount - 1) {

            this.rightArrow.alpha = 0f;

        } else {

            this.rightArrow.alpha = 1f;

        }

        this.dots.Select(this.selectedIndex);

    }

    public void MoveNext() {

        ++this.selectedIndex;
        this.Move_INTERNAL();

    }

    public void MovePrev() {

        --this.selectedIndex;
        this.Move_INTERNAL();

    }

    /// <summary>
    /// Clamping keeps the index within 0 to mapsCount-1, so MoveNext on the last page changes
    /// nothing.
    /// </summary>
    private void Move_INTERNAL(bool forced = false) {

        if (this.selectedIndex < 0) this.selectedIndex = 0;

        if (this.selectedIndex >= this.mapsCount) {

            this.selectedIndex = this.mapsCount - 1;

        }

        var prev = PlayerPrefs.GetInt("Missions.selectedIndex", 0);
        // Comparing with the saved index skips the redraw when clamping left the page unchanged.
        if (prev == this.selectedIndex && forced == false) return;

        PlayerPrefs.SetInt("Missions.selectedIndex", this.selectedIndex);

        var mapInfo = Maps.GetMapInfoFromMissionIndex(this.selectedIndex);
        this.UpdateMapInfo(mapInfo, forced);

        this.UpdateArrows();

    }

    public void UpdateMapInfo(MapItemInfo mapInfo, bool forced = false) {

        this.mapHeader.text = mapInfo.GetTitle();
        UITexture.SetTexture(this.mapPicture, mapInfo.GetPicture());

        var myLevel = UserData.GetLevel();
        var needLevel = mapInfo.info.missionInfo.needLevel;
        // forced makes both tweens zero-length, so the first page appears without a slide.
        var time = forced == true ? 0f : 0.2f;

        if (forced == false) {

            TweenerGlobal.instance.removeTweens(this);
            // The onUpdate callback sets the alpha and places the content between screen height at
            // value 0 and its rest position at value 1.
            TweenerGlobal.instance.addTween(this.contentAlpha, time, this.contentAlpha.alpha, 0f).tag(this).onUpdate((obj, value) => {
            
                if (obj != null) {

                    obj.alpha = value;
                    obj.transform.localPosition = Vector3.Lerp(new Vector3(0f, Screen.height, 0f), Vector3.zero, value);
			    
                }

            }).addTarget(time, 1f);

        }

        // A second tween of the same length on contentAlpha acts as a timer; the panels are
        // switched in its onComplete.
        TweenerGlobal.instance.addTween(this.contentAlpha, time, 0f, 0f).tag(this).onComplete(_ => {

            // Coming-soon maps fade the dark background from 0.8 to 0 and hide every other panel.
            if (mapInfo.comingSoon == true) {

                TweenerGlobal.instance.removeTweens(this.backgroundBlack);
                TweenerGlobal.instance.addTween(this.backgroundBlack, 0.3f, 0.8f, 0.0f).tag(this.backgroundBlack).onUpdate((obj, value) => {
                    if (obj != null) {
                        obj.alpha = value;
                    }
                });

                this.commingSoon.SetActive(true);
                this.contentLocked.gameObject.SetActive(false);
                this.content.SetActive(false);
                this.offerLocked.gameObject.SetActive(false);
                this.mapLocked.gameObject.SetActive(false);

            } else {

                TweenerGlobal.instance.removeTweens(this.backgroundBlack);
                // Other maps fade the background from its current alpha to 0.8.
                TweenerGlobal.instance.addTween(this.backgroundBlack, 0.3f, this.backgroundBlack.alpha, 0.8f).tag(this.backgroundBlack).onUpdate((obj, value) => {
                    if (obj != null) {
                        obj.alpha = value;
                    }
                });

                this.commingSoon.SetActive(false);

                // The previous-map check comes before the level check, so an unfinished easy run
                // on the previous map blocks even a player with enough level.
                if (mapInfo.info.missionInfo.needToCompletePreviousMap != null && mapInfo.info.missionInfo.needToCompletePreviousMap.IsAllMissionsCompleted(0) == false) {

                    this.offerLocked.gameObject.SetActive(false);
                    this.contentLocked.gameObject.SetActive(false);
                    this.content.SetActive(false);
                    this.mapLocked.gameObject.SetActive(true);

                } else {

                    this.mapLocked.gameObject.SetActive(false);

                    // A map opens by level or by an unlock already stored in UserData; for
                    // example, level 5 against needLevel 7 shows the level lock unless the map was
                    // unlocked.
                    if (myLevel >= needLevel || UserData.IsMapUnlocked(RaceController.RaceType.Missions, mapInfo.id) == true) {

                        this.contentLocked.gameObject.SetActive(false);

                        // An opened map stays behind the offer panel until its free offer is
                        // completed, and the panel's callback redraws this page.
                        if (FreeStuff.IsCompleted(mapInfo.info.missionInfo.offerId) == false) {

                            this.offerLocked.gameObject.SetActive(true);
                            this.content.SetActive(false);
                            this.offerLocked.Init(mapInfo.info.missionInfo.offerId, () => {
                                this.UpdateMapInfo(mapInfo, forced: false);
                            });

                        } else {

                            this.offerLocked.gameObject.SetActive(false);
                            this.content.SetActive(true);

                            // Only a fully open map becomes Missions.mapInfo and is passed to the
                            // complexity tabs.
                            Missions.mapInfo = mapInfo;

                            this.complexityGrid.SetMapInfo(mapInfo);

                        }

                    } else {

                        this.offerLocked.gameObject.SetActive(false);
                        this.contentLocked.gameObject.SetActive(true);
                        this.content.SetActive(false);
                        // When the level lock is lifted, the unlock is stored, so later visits
                        // pass through the UserData check.
                        this.contentLocked.Init(needLevel, () => {
                        
                            UserData.SetMapUnlocked(RaceController.RaceType.Missions, mapInfo.id);
                            this.UpdateMapInfo(mapInfo, forced: false);
                            
                        });

                    }

                }
                
            }

        });
        
    }

}
