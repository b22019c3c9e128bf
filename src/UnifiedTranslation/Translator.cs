using System.Globalization;
using System.Resources;

namespace UnifiedTranslation
{
    public static class Translator
    {
        private static readonly ResourceManager presentation = new ResourceManager("UnifiedTools.UnifiedTranslation.Presentation", typeof(Translator).Assembly);

        /// <summary>
        /// The string for key in culture, falling back to the neutral (English) resources; a key
        /// with no string gives the key itself.
        /// </summary>
        public static string TranslatePresentation(string key, CultureInfo culture)
        {
            return presentation.GetString(key, culture) ?? key;
        }
    }
}
