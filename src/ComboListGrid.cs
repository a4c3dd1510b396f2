/*
 * Builds the combo list. Given a car id, it lists only that car's combos as active. Otherwise it
 * first lists each combo from the bought cars once, as active. It then adds each unbought,
 * non-hidden car that has combos, as a locked header followed by its combos shown inactive.
 * Headers use another prefab by swapping the grid's source for a moment.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ComboListGrid : GridController
{
    public ComboListCarLockedHeader carLockedSource;

    GridItem cachedSource;

    public void OnInit(int forCarIdOnly = 0)
    {
        // An id of 0 or less means list all cars.
        if (forCarIdOnly > 0)
        {
            GenerateCar(forCarIdOnly, true);
        }
        else
        {
            GenerateAll();
        }

        UpdateContent();
    }

    void GenerateCar(int carId, bool isActive = false)
    {
        GenerateCar(Cars.GetCar(carId), isActive);
    }

    void GenerateCar(CarsInfo.Item car, bool isActive = false)
    {
        // An unknown car id yields null, and no rows are added for it.
        if (car == null)
            return;

        int i = 0;
        foreach (var combo in car.combos)
        {
            var item = CreateItemInstance<ComboListItem>();
            item.name = "Item" + car.id.ToString("0000") + "-Item";
            item.Init(++i, combo, isActive);
        }
    }

    void GenerateAll()
    {
        // Keeps the normal item prefab so it can be put back after each header is created.
        cachedSource = source;

        List<CarsInfo.Item> itemsNonBought = new List<CarsInfo.Item>();
        List<ComboInfo> combos = new List<ComboInfo>();

        var items = Cars.GetItems();
        foreach (var item in items)
        {
            bool bought = Cars.IsBought(item);
            if (bought)
            {
                foreach (var combo in item.combos)
                {
                    // Removes duplicate combos shared by several bought cars; two bought cars both
                    // offering the same combo produce one row.
                    if (!combos.Contains(combo))
                        combos.Add(combo);
                }
            } else
            {
                itemsNonBought.Add(item);
            }
        }

        var k = 0;
        foreach (var combo in combos)
        {
            var item = CreateItemInstance<ComboListItem>();
            item.Init(++k, combo, true);
            item.name = "_Item" + k.ToString("0000");
        }

        foreach (var item in itemsNonBought)
        {
            if (item.combos == null || item.combos.Length == 0)
                continue;

            if (item.hideInList)
                continue;
            
            // Swapping source makes CreateItemInstance build a header, and restoring it right
            // after makes GenerateCar build normal combo rows.
            source = carLockedSource;
            var header = CreateItemInstance<ComboListCarLockedHeader>();
            header.name = "Item" + item.id.ToString("0000");
            header.Init(item);
            source = cachedSource;

            // Combos of locked cars are created inactive because isActive defaults to false.
            GenerateCar(item);
        }
    }
}
