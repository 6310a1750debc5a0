// Replacement for the ArabicSupport plug-in: Unity's text draws letters one by one, left to right,
// with no joining, so Fix gives each Arabic letter its joined form (Arabic Presentation Forms-B) and
// returns the line in visual order, with runs of Latin letters and digits kept left to right.
using System.Collections.Generic;
using System.Text;

namespace ArabicSupport
{
    public static class ArabicFixer
    {
        // How many forms each letter from U+0621 to U+064A has, in the order they stand from U+FE80:
        // 1 isolated only (hamza), 2 isolated and final (joins only the letter before it), 4 isolated,
        // final, initial and medial; 0 is no letter (U+063B-U+0640; U+0640, tatweel, joins both sides).
        const string Counts = "122224242444442222444444440000004444444224";
        static readonly int[] firstForm = new int[Counts.Length];
        const char Lam = '\u0644', Tatweel = '\u0640';
        const string Alefs = "\u0622\u0623\u0625\u0627";

        static ArabicFixer()
        {
            for (int i = 0, form = 0xFE80; i < Counts.Length; form += Counts[i] - '0', i++) firstForm[i] = form;
        }

        public static string Fix(string text) => Fix(text, true, true);

        public static string Fix(string text, bool tashkeel, bool hinduNumbers)
        {
            string[] lines = text.Split('\n');
            for (int i = 0; i < lines.Length; i++) lines[i] = Visual(Shape(lines[i], tashkeel, hinduNumbers));
            return string.Join("\n", lines);
        }

        static int Forms(char c) => c >= '\u0621' && c <= '\u064A' ? Counts[c - 0x0621] - '0' : 0;
        static bool IsHaraka(char c) => c >= '\u064B' && c <= '\u0652';
        static bool JoinsNext(char c) => Forms(c) == 4 || c == Tatweel;
        static bool JoinsPrevious(char c) => Forms(c) > 1 || c == Tatweel;

        static string Shape(string s, bool tashkeel, bool hinduNumbers)
        {
            StringBuilder result = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (IsHaraka(c))
                {
                    if (tashkeel) result.Append(c);
                    continue;
                }
                int forms = Forms(c);
                if (forms == 0)
                {
                    result.Append(hinduNumbers && c >= '0' && c <= '9' ? (char)(c - '0' + 0x0660) : c);
                    continue;
                }
                int p = i - 1, n = i + 1;
                while (p >= 0 && IsHaraka(s[p])) p--;
                while (n < s.Length && IsHaraka(s[n])) n++;
                bool before = p >= 0 && JoinsNext(s[p]);
                char next = n < s.Length ? s[n] : '\0';
                if (c == Lam && Alefs.IndexOf(next) >= 0)
                {
                    result.Append((char)(0xFEF5 + 2 * Alefs.IndexOf(next) + (before ? 1 : 0)));
                    i = n;
                    continue;
                }
                bool after = forms == 4 && JoinsPrevious(next);
                int form = before && after ? 3 : after ? 2 : before && forms > 1 ? 1 : 0;
                result.Append((char)(firstForm[c - 0x0621] + form));
            }
            return result.ToString();
        }

        static bool IsLeftToRight(char c) => c < 128 && char.IsLetterOrDigit(c) || c >= '\u0660' && c <= '\u0669';
        static bool IsArabic(char c) => !IsLeftToRight(c) && (c >= '\u0600' && c <= '\u06FF' || c >= '\uFB50' && c <= '\uFEFF');

        /// <summary>Reverses the line; a run of Latin letters and digits (with what stands between them) keeps its order, a letter its marks.</summary>
        static string Visual(string s)
        {
            List<string> pieces = new List<string>();
            for (int i = 0; i < s.Length;)
            {
                int end = i + 1;
                if (IsLeftToRight(s[i]))
                {
                    for (int j = end; j < s.Length && !IsArabic(s[j]); j++)
                        if (IsLeftToRight(s[j])) end = j + 1;
                }
                else
                    while (end < s.Length && IsHaraka(s[end])) end++;
                pieces.Add(s.Substring(i, end - i));
                i = end;
            }
            pieces.Reverse();
            return string.Concat(pieces);
        }
    }
}
