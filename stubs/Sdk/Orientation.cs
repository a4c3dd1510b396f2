// Stands in for the native natural-orientation plugin: the device is a phone.

public static class NaturalOrientation
{
    public static bool IsTablet()
    {
        return false;
    }
}
