public static class AnalyticsHelper
{
    public static void SendStatistics(string action, string category, string label)
    {
        GoogleAnalytics.TrackEvent(category, action, label, 0);
    }
}
