using UnityEngine;
using System.Collections.Generic;

// The garage tabs (car, wheels, colours, vinyls, neons): one tab's content is shown at a time.
public class GarageTopMenu : MonoBehaviourExt
{
    [System.Serializable]
    public class Item
    {
        public GameObject selected;
        public GameObject notSelected;
        public GridController content;
    }

    public List<Item> items = new List<Item>();

    private int selectedIndex;

    public void Init()
    {
        InitContents();
        SelectItem(0);
    }

    public void SelectItem(int index)
    {
        selectedIndex = index;
        for (int i = 0; i < items.Count; ++i)
        {
            var item = items[i];
            bool state = i == index;
            if (item.selected != null) item.selected.SetActive(state);
            if (item.notSelected != null) item.notSelected.SetActive(!state);
            if (item.content != null)
            {
                item.content.gameObject.SetActive(state);
                if (state) item.content.UpdateContent();
            }
        }
    }

    public void OnCarChanged(int carId)
    {
        InitContents();
        SelectItem(selectedIndex);
    }

    public void OnCarPurchased(int carId)
    {
        InitContents();
        SelectItem(selectedIndex);
    }

    private void InitContents()
    {
        foreach (var item in items)
        {
            if (item.content != null) item.content.OnInit();
        }
    }
}
