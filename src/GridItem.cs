using UnityEngine;

// One cell of a GridController: drags its panel, shows its cost or stars, its locked and selected state.
public class GridItem : MonoBehaviourExt
{
    public WUIDraggablePanel dragPanel;
    public UIDragPanelContents dragContents;

    public GameObject selectedContainer;
    public GameObject notSelectedContainer;
    public GameObject lockedContainer;
    public GameObject completedContainer;

    public GameObject costContainer;
    public GameObject costCashIcon;
    public GameObject costGoldIcon;
    public UILabel costLabel;

    public GameObject[] starsContainers;

    protected bool locked;
    private bool initialized;

    public virtual void Reinit()
    {
        SetDragPanel(dragPanel);
    }

    public void OnLocalize(Localization localization)
    {
        if (initialized) Reinit();
    }

    public void Init(WUIDraggablePanel dragPanel, Cost cost, bool completed)
    {
        SetDragPanel(dragPanel);
        initialized = true;

        bool showCost = !completed && cost != null && !cost.IsFree();
        if (costContainer != null) costContainer.SetActive(showCost);
        if (costCashIcon != null) costCashIcon.SetActive(showCost && cost.IsCash());
        if (costGoldIcon != null) costGoldIcon.SetActive(showCost && cost.IsGold());
        if (costLabel != null && cost != null) costLabel.text = Strings.FormatCost(cost.IsGold() ? cost.goldValue : cost.cashValue, false);
        if (completedContainer != null) completedContainer.SetActive(completed);
    }

    public void Init(WUIDraggablePanel dragPanel, int stars, bool locked)
    {
        SetDragPanel(dragPanel);
        initialized = true;

        this.locked = locked;
        if (lockedContainer != null) lockedContainer.SetActive(locked);
        if (completedContainer != null) completedContainer.SetActive(stars > 0);
        if (starsContainers != null)
        {
            for (int i = 0; i < starsContainers.Length; ++i)
            {
                if (starsContainers[i] != null) starsContainers[i].SetActive(i < stars);
            }
        }

        var itemCollider = collider;
        if (itemCollider != null) itemCollider.enabled = !locked;
    }

    public void SetSelected(bool selected)
    {
        if (selectedContainer != null) selectedContainer.SetActive(selected);
        if (notSelectedContainer != null) notSelectedContainer.SetActive(!selected);
    }

    public void RaiseClick()
    {
        if (locked) return;

        SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
    }

    protected void SetDragPanel(WUIDraggablePanel dragPanel)
    {
        this.dragPanel = dragPanel;
        if (dragContents != null) dragContents.wdraggablePanel = dragPanel;
    }
}
