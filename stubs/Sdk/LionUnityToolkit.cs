// Stands in for LionUnityToolkit: the game only imports its namespace.
namespace LionUnityToolkit
{
    internal static class Placeholder
    {
    }
}
