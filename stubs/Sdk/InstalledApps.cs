// Stands in for the native installed-applications query: the applications installed on this device are the package names
// ROADSMASH_INSTALLED_APPS lists (comma-separated); with none, none.
using System.Linq;

public static class ApplicationInstalled
{
    public static bool IsInstalled(string packageName)
    {
        return SdkDispatcher.Setting("ROADSMASH_INSTALLED_APPS").Contains(packageName);
    }

    public static bool CheckInstalledPackage(string packageName)
    {
        return SdkDispatcher.Setting("ROADSMASH_INSTALLED_APPS").Contains(packageName);
    }
}
