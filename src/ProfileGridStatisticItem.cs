/*
 * One statistics row that shows a title and its value text, plus a widget for anchoring.
 */
using UnityEngine;

public class ProfileGridStatisticItem : GridItem {

    public UIWidget anchorTo;
    public UILabel label;
    public UILabel value;

    public void Init(string label, string value) {

        this.label.text = label;
        this.value.text = value;

    }

}
