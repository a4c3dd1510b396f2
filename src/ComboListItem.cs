/*
 * Fills one combo list row: title, points when a points label exists, and background alpha by row
 * parity. It adds one icon per combo id returned by GetItems, lays them out, and dims the listed
 * widgets when the row is inactive.
 */
using UnityEngine;

public class ComboListItem : GridItem
{
    public UIWidget[] widgetsAlpha;
    public UISprite back;
    public UILabel caption;
    public UILabel points;
    public float inactiveAlpha = 0.5f;
    public float evenAlpha = 0.2f;
    public float oddAlpha;
    public Grid gridIcons;
    public ComboListItemIcon source;

    public void Init(int number, ComboInfo comboInfo, bool isActive)
    {
        caption.text = comboInfo.GetTitle();
        if(points != null)
            points.text = Strings.FormatCost(comboInfo.GetPoints());

         // Row number 2 gets evenAlpha (0.2 by default), and row 3 gets oddAlpha.
         back.alpha = ((number % 2) == 0) ? evenAlpha : oddAlpha;

        var items = comboInfo.GetItems();
        var i = 0;
        foreach (var item in items)
        {
            var combo = Combo.GetIdInfo(item);

            // Each icon is cloned from the source prefab and parented under the icon grid; the
            // grid is laid out once after the loop.
            var curItem = Instantiate(source);
            curItem.SetParent(gridIcons.transform);
            curItem.name = "Item" + (++i).ToString("00");

            curItem.Init(combo.GetIcon(), isActive, true);

            gridIcons.AddGridItem(curItem.transform);
        }

        gridIcons.UpdateGrid();

        // Active rows leave widget alphas as the prefab set them.
        if (!isActive)
        {
            foreach (var widget in widgetsAlpha)
            {
                widget.alpha = inactiveAlpha;
            }
        }
    }
}
