/*
 * Each method builds a server-award item for a car, cash or gold, applies it with Do, then shows
 * the award window with that same item. In these calls Cost gets cash as its first argument and
 * gold as its second.
 */
using UnityEngine;

public static class ServerAward
{
    public static void GetAwardCar(int carId)
    {
        var item = new ServerAwardWindowEvent.Item(carId);
        item.Do(); 

        Windows.Show(Windows.Type.ServerAward, item);
    }

    public static void GetAwardCash(int cash)
    {
        var item = new ServerAwardWindowEvent.Item(new Cost(cash, 0));
        item.Do(); 

        Windows.Show(Windows.Type.ServerAward, item);
    }

    public static void GetAwardGold(int gold)
    {
        var item = new ServerAwardWindowEvent.Item(new Cost(0, gold));
        item.Do(); 

        Windows.Show(Windows.Type.ServerAward, item);
    }
}
