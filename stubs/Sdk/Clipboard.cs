// Stands in for the native clipboard plugin: keeps the copied text.

public static class ClipboardHelper
{
    public static string clipBoard { get; set; } = string.Empty;
}
