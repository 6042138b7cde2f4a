/*
 * Escapes and unescapes backslash, space and newline as \\, \s and \n, each method the inverse of
 * the other.
 */
namespace ZeroHub.Engine.Utilities
{
    internal static class Extensions
    {
        public static string Escape(this string text)
        {
            // Backslashes are doubled first so that those added for space and newline stay single;
            // for example, a b\ becomes a\sb\\.
            return new System.Text.StringBuilder(text)
                .Replace("\\", "\\\\")
                .Replace(" ", "\\s")
                .Replace("\n", "\\n")
                .ToString();
        }

        public static string Unescape(this string text)
        {
            var result = new System.Text.StringBuilder();

            if (text == null)
                return result.ToString();

            for (int i = 0; i < text.Length; i++)
            {
                // A trailing lone backslash is copied as is, and an unknown pair such as \t is
                // kept with its backslash.
                if (text[i] == '\\' && i + 1 < text.Length)
                {
                    char next = text[++i];

                    if (next == 's')
                        result.Append(' ');
                    else if (next == 'n')
                        result.Append('\n');
                    else if (next == '\\')
                        result.Append('\\');
                    else
                        result.Append('\\').Append(next);
                }
                else
                {
                    result.Append(text[i]);
                }
            }

            return result.ToString();
        }
    }
}
