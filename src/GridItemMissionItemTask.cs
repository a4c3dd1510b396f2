/*
 * Renders one task line in a mission's task list: its icon, an optional time limit, its text and,
 * for combo tasks, a grid of combo icons. SetValue fills everything in one call, and SetLast does
 * nothing.
 */
using UnityEngine;

public class GridItemMissionItemTask : MonoBehaviourExt {

    public GameObject timeContainer;
    public UILabel time;
    public GameObject separator;
    public Grid comboGrid;
    public ComboListItemIcon comboSource;

    [SerializeField] private UILabel text;
    [SerializeField] private UISprite icon;
    public UIAnchor anchor;
    public UIWidget anchorTo;
    
    public void SetLast(bool state) {

    }
    
    public void SetValue(int seconds, string text, TaskInfo.Id taskId, ComboInfo comboInfo) {

        var item = Combo.GetIdInfo(taskId);
        // Tasks that have no icon info keep whatever icon is already set.
        if (item != null) {

            UISprite.Set(this.icon, item.GetTaskIcon(), setNativeSize: true);

        }

        // Zero or negative seconds hide the time container.
        if (seconds > 0) {

            this.timeContainer.SetActive(true);
            this.time.text = seconds.ToString();

        } else {

            this.timeContainer.SetActive(false);

        }

        this.text.text = text;

        if (taskId == TaskInfo.Id.Combo) {

            var items = comboInfo.GetItems();
            this.comboGrid.gameObject.SetActive(true);

            var counter = 0;
            // One icon instance is made per combo id, with zero-padded names Item0001, Item0002
            // and so on, following the combo order.
            foreach (var comboId in items) {

                var comboIcon = Combo.GetIdInfo(comboId).GetIcon();

                var inst = GameObject.Instantiate<ComboListItemIcon>(this.comboSource);
                inst.SetParent(this.comboGrid.transform);
                inst.name = "Item" + (++counter).ToString("0000");
                inst.Init(comboIcon, true, true);
                this.comboGrid.AddGridItem(inst.transform);

            }

            // UpdateGrid runs once, after every icon has been added.
            this.comboGrid.UpdateGrid();

        } else {

            this.comboGrid.gameObject.SetActive(false);

        }

    }
    
}
