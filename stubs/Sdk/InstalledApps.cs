// Stands in for the native installed-applications query: no other application is installed, unless a test's own call installs it.
using System.Collections.Generic;

public static class ApplicationInstalled
{
    // the package names a test has installed
    public static List<string> installed = new List<string>();

    public static bool IsInstalled(string packageName)
    {
        return installed.Contains(packageName);
    }

    public static bool CheckInstalledPackage(string packageName)
    {
        return installed.Contains(packageName);
    }
}
