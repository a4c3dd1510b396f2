// Namespaces of the maker's network library that NSController imports and takes nothing from.
namespace ME.Network.Models
{
    internal static class Placeholder
    {
    }
}

namespace ME.Network.Common.Extensions
{
    internal static class Placeholder
    {
    }
}
