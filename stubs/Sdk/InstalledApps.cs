// Stands in for the native installed-applications query: no other application is installed.

public static class ApplicationInstalled
{
    public static bool IsInstalled(string packageName)
    {
        return false;
    }

    public static bool CheckInstalledPackage(string packageName)
    {
        return false;
    }
}
