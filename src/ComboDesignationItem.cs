/*
 * Fills one designation row: toggles the even background and sets the title and icon from the
 * combo info looked up by the item's id.
 */
using UnityEngine;

public class ComboDesignationItem : GridItem
{
    public GameObject backEven;

    public UISprite icon;
    public UILabel label;

    public void Init(CombosInfo.Item item, bool even)
    {
        backEven.SetActive(even);

        CombosInfo.Item comboItem = Combo.GetIdInfo(item.id);

        label.text = comboItem.GetTitle();
        UISprite.Set(icon, comboItem.GetIcon());
    }
}
