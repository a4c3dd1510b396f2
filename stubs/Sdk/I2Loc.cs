// Stands in for I2 Localization: the game only imports its namespace I2.Loc.
namespace I2.Loc
{
    internal static class Placeholder
    {
    }
}
