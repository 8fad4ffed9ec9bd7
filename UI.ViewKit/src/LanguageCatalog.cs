using System;
using System.Collections.Generic;
using System.Globalization;
using System.Resources;

namespace UI.ViewKit
{
    /// <summary>
    /// 배포된 언어 자원에서 설정 메뉴에 표시할 언어 목록을 만든다.
    /// </summary>
    public static class LanguageCatalog
    {
        /// <summary>
        /// 실제 언어 자원이 있는 언어만 유효한 이름으로 반환한다.
        /// </summary>
        public static IList<LanguageChoice> Available(ResourceManager resources,
            IEnumerable<string> candidates)
        {
            var result = new List<LanguageChoice>();
            foreach (string code in candidates)
            {
                CultureInfo culture;
                try { culture = CultureInfo.GetCultureInfo(code); }
                catch (CultureNotFoundException) { continue; }
                // Only cultures whose resource set actually loads are listed, so the menu never
                // offers a language that would show only "!!key!!" strings.
                if (!HasResources(resources, culture)) continue;
                result.Add(new LanguageChoice(code, Capitalize(culture.NativeName)));
            }
            return result;
        }

        private static bool HasResources(ResourceManager resources, CultureInfo culture)
        {
            // English is always accepted without a lookup because it is served by the neutral
            // resources, not by a satellite set.
            if (string.Equals(culture.TwoLetterISOLanguageName,
                "en", StringComparison.OrdinalIgnoreCase))
                return true;
            // createIfNotExists is true and tryParents is false, so a parent culture's set does
            // not count as this culture having resources. An earlier lookup that fell back leaves
            // the neutral set cached under this culture, and that does not count either.
            try
            {
                ResourceSet set = resources.GetResourceSet(culture, true, false);
                return set != null && set != resources.GetResourceSet(CultureInfo.InvariantCulture, true, false);
            }
            catch (Exception) { return false; }
        }

        private static string Capitalize(string text)
        {
            if (string.IsNullOrEmpty(text)) return text;
            // Capitalizes with the invariant culture so the first letter does not depend on the
            // current UI culture; for example "français" becomes "Français".
            return char.ToUpper(text[0], CultureInfo.InvariantCulture) + text.Substring(1);
        }
    }

    /// <summary>설정 메뉴의 언어 항목 하나.</summary>
    public sealed class LanguageChoice
    {
        internal LanguageChoice(string cultureName, string displayName)
        {
            CultureName = cultureName;
            DisplayName = displayName;
        }
        /// <summary><see cref="SharedUiOptions.Language"/>에 저장되는 언어 이름.</summary>
        public string CultureName { get; }
        /// <summary>메뉴에 보이는 이름.</summary>
        public string DisplayName { get; }
        public override string ToString() { return DisplayName; }
    }
}
