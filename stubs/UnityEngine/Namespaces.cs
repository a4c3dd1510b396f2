// Stand-in for the Unity engine: the namespaces UnityEngine.UI and UnityEngine.Events, which the game only imports.
namespace UnityEngine.UI
{
    internal static class Placeholder
    {
    }
}

namespace UnityEngine.Events
{
    internal static class Placeholder
    {
    }
}
