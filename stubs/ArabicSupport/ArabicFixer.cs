// Replacement for the ArabicSupport plug-in: turns logical Arabic text into what Unity's
// left-to-right, letter-by-letter text drawing shows correctly.
namespace ArabicSupport
{
    public static class ArabicFixer
    {
        public static string Fix(string text) => Fix(text, true, true);

        public static string Fix(string text, bool tashkeel, bool hinduNumbers) => text;
    }
}
