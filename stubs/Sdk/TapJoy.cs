// Stands in for Tapjoy and its offer wall: there are no offers.

public static class TapJoy
{
    public static void ShowOffers()
    {
    }
}
