/*
 * Reports the active language by comparing the localized language-code resource, case-sensitively,
 * with "da" or "en-gb".
 */
using galsarex.translation;

namespace galsarex.Tools
{
    class LanguageHandler
    {
        public static bool IsDanish() {
            return AppResource.General_Language_Code == "da";
        }
        public static bool IsEnglish() {
            return AppResource.General_Language_Code == "en-gb";
        }
    }
}
