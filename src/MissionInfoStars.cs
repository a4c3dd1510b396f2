/*
 * Animates the stars earned in a race. After a three-second wait, each earned star pops in and
 * reports the running experience and cash totals to a callback, with half a second between stars.
 * Stars past the earned count are hidden at once.
 */
using System.Collections;
using UnityEngine;
using ME;

public class MissionInfoStars : MonoBehaviourExt {

    [System.Serializable]
    public class Star {

        public UIAlpha filled;

        /// <summary>
        /// The star starts five times larger and invisible, then shrinks to normal scale with a
        /// bounce while its alpha follows the tween value.
        /// </summary>
        public void SetActive() {

            this.filled.gameObject.SetActive(true);
            this.filled.transform.localScale = Vector3.one * 5f;
            this.filled.alpha = 0f;

            TweenerGlobal.instance.removeTweens(this);
            TweenerGlobal.instance.addTweenScaleXY(this.filled.transform, 0.3f, Vector3.one).tag(this).ease(Ease.OutBounce).onUpdate((obj, value) => {

                this.filled.alpha = value;

            });

        }
        
        public void SetInactive() {
            
            this.filled.gameObject.SetActive(false);
            
        }

    }

    public Star[] stars;
    
    public void Init() {

    }

    public void SetValue(int stars, System.Action<int, int> onStar) {

        this.StartCoroutine(this.SetValue_INTERNAL(stars, onStar));

    }

    private IEnumerator SetValue_INTERNAL(int stars, System.Action<int, int> onStar) {

        yield return this.StartCoroutine(this.WaitForSecondsFixed(3f));

        var exp = 0;
        var cash = 0;

        var i = 0;
        var count = this.stars.Length;
        while (i < count) {

            // Example: stars = 2 shows indices 0 and 1 with award levels 1 and 2, and hides index
            // 2.
            if (i <= stars - 1) { // Index started from zero, that's why stars - 1

                this.stars[i].SetActive();
                exp += Missions.itemInfo.award.GetExperience(Missions.itemInfo.id, i + 1);
                cash += Missions.itemInfo.award.GetCash(Missions.itemInfo.id, i + 1);
                // onStar receives cumulative totals, not the amount for this star alone.
                if (onStar != null) onStar(exp, cash);

                yield return this.StartCoroutine(this.WaitForSecondsFixed(0.5f));

            } else {

                this.stars[i].SetInactive();

            }

            ++i;

        }

    }

}
