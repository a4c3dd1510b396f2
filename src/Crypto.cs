using System.Security.Cryptography;
using System.Text;

public static class Crypto
{
    // Lower-case hex MD5 of the UTF-8 text
    public static string GetMd5(string text)
    {
        using (var md5 = MD5.Create())
        {
            var hash = md5.ComputeHash(Encoding.UTF8.GetBytes(text ?? string.Empty));
            var sb = new StringBuilder(hash.Length * 2);
            foreach (var b in hash) sb.Append(b.ToString("x2"));
            return sb.ToString();
        }
    }
}
