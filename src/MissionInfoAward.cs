/*
 * Shows the cash and experience award for each of a mission's three stars, dimming the stars
 * already earned.
 */
using UnityEngine;
using ME;

public class MissionInfoAward : MonoBehaviourExt {

    /// <summary>
    /// Each label and the alpha are optional; a completed star is drawn at half alpha, an open one
    /// at full.
    /// </summary>
    [System.Serializable]
    public class Star {

        public UILabel cash;
        public UILabel points;
        public UIAlpha alpha;

        public void SetValue(int cash, int points, bool isCompleted) {

            if (this.cash != null) this.cash.text = Strings.FormatCost(cash);
            if (this.points != null) this.points.text = Strings.FormatCost(points, inCircle: false);
            if (this.alpha != null) {

                this.alpha.alpha = isCompleted == true ? 0.5f : 1f;

            }

        }

    }

    public Star one;
    public Star two;
    public Star three;
    public bool missionInfo = false;

    private MapItemInfo.Mission.Item item;

    /// <summary>
    /// Star n reads award.one, two or three together with IsCompleted(n), so each row matches its
    /// star number.
    /// </summary>
    public void Init(MapItemInfo.Mission.Item item) {

        this.item = item;
        this.one.SetValue(this.item.award.one.cost.cashValue, this.item.award.one.experience, this.item.IsCompleted(1));
        this.two.SetValue(this.item.award.two.cost.cashValue, this.item.award.two.experience, this.item.IsCompleted(2));
        this.three.SetValue(this.item.award.three.cost.cashValue, this.item.award.three.experience, this.item.IsCompleted(3));

    }
    
}
