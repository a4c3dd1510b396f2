// Set while a race runs; services that must not interrupt a race (full-screen ads) wait on it
public static class RacePlugin
{
    public static bool isActive;
}
