using System.Text;

namespace ME.Network
{
    public static class JSONBuilder
    {
        // A JSON array of the values, quoted as strings or inlined as they are
        public static string MakeArray(bool quote, string[] values)
        {
            var sb = new StringBuilder("[");
            for (int i = 0; i < values.Length; i++)
            {
                if (i > 0) sb.Append(", ");
                if (quote) sb.Append('"').Append((values[i] ?? string.Empty).Replace("\\", "\\\\").Replace("\"", "\\\"")).Append('"');
                else sb.Append(values[i]);
            }
            return sb.Append(']').ToString();
        }
    }
}
