using System.Text.RegularExpressions;

public static class RegexUtilities
{
    private static readonly Regex email = new Regex(@"^[^@\s]+@[^@\s]+\.[^@\s]+$");

    public static bool IsValidEmail(string text)
    {
        return !string.IsNullOrEmpty(text) && email.IsMatch(text.Trim());
    }
}
