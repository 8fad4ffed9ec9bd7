/*
 * Turns a theme family code plus a dark flag into a DevExpress application theme name and applies
 * it. Apply resolves the family and records IsDark and CurrentThemeName. It then sets the
 * DevExpress application theme, calls ViewTheme.Set, and finally raises the static ThemeChanged,
 * so listeners read the already-updated state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.Xpf.Core;

namespace UI.ViewKit
{
    public sealed class ThemeFamilyChoice
    {
        public ThemeFamilyChoice(string code, string displayName, string lightThemeName, string darkThemeName)
        {
            Code = code;
            DisplayName = displayName;
            LightThemeName = lightThemeName;
            DarkThemeName = darkThemeName;
        }
        public string Code { get; }
        public string DisplayName { get; }
        public string LightThemeName { get; }
        public string DarkThemeName { get; }

        public override string ToString() { return DisplayName; }
    }

    public static class ThemeService
    {
        public const string FamilyWin11 = "Win11";
        public const string FamilyOffice2019 = "Office2019";
        public const string DefaultFamily = FamilyWin11;
        /// <summary>
        /// The first entry is the fallback for unknown codes and also supplies the initial
        /// CurrentThemeName.
        /// </summary>
        private static readonly ThemeFamilyChoice[] Families = new[]
        {
            new ThemeFamilyChoice(FamilyWin11, "Windows 11", "Win11Light", "Win11Dark"),
            new ThemeFamilyChoice(FamilyOffice2019, "Office 2019", "Office2019White", "Office2019Black")
        };

        public static event EventHandler ThemeChanged;
        public static string CurrentThemeName { get; private set; } = Families[0].LightThemeName;
        public static bool IsDark { get; private set; }

        public static IEnumerable<ThemeFamilyChoice> AvailableFamilies()
        {
            // Returns a copy, so callers cannot change the internal table.
            return Families.ToArray();
        }

        public static void Apply(string family, bool dark)
        {
            ThemeFamilyChoice choice = Find(family);
            IsDark = dark;
            // Example: Apply("office2019", true) matches Office2019 ignoring case and yields
            // "Office2019Black".
            CurrentThemeName = dark ? choice.DarkThemeName : choice.LightThemeName;
            ApplicationThemeHelper.ApplicationThemeName = CurrentThemeName;
            ViewTheme.Set(dark);
            EventHandler handler = ThemeChanged;
            // The sender is null because the event is static.
            if (handler != null) handler(null, EventArgs.Empty);
        }

        private static ThemeFamilyChoice Find(string family)
        {
            // Null, empty or unknown codes match nothing and fall back to Families[0], the Win11
            // family.
            ThemeFamilyChoice choice = Families.FirstOrDefault(item =>
                string.Equals(item.Code, family, StringComparison.OrdinalIgnoreCase));
            return choice ?? Families[0];
        }
    }
}
