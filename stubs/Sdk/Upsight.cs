// Stands in for Upsight "more games": there is no content to show.
using System;

public static class UpsightSdk
{
    public static void MoreGames(Action onShown, Action onFailed)
    {
        onFailed?.Invoke();
    }
}
