// Stand-in for UnityEngine.Localization.Settings.LocalizationSettings (Unity Localization): the available and selected locales and their string tables.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine.Localization.Settings
{
    /// <summary>The locales the game offers.</summary>
    public class LocalesProvider
    {
        public List<Locale> Locales { get; } = new List<Locale>();

        /// <summary>The locale with this identifier (a code converts), or null.</summary>
        public Locale GetLocale(LocaleIdentifier id) => Locales.FirstOrDefault(l => l.Identifier == id);
    }

    /// <summary>
    /// Locales and string tables come from Application.dataPath/Localization: one folder per locale code, holding
    /// one flat JSON object per table, &lt;table name&gt;.json = {"entry key": "text"}. Locales are offered in
    /// code order. Tables are read on first use.
    /// </summary>
    public static class LocalizationSettings
    {
        static LocalesProvider s_Locales;
        static Locale s_Selected;
        static readonly Dictionary<(string, string), Dictionary<string, string>> s_Tables = new Dictionary<(string, string), Dictionary<string, string>>();

        static LocalizationSettings()
        {
            EngineLoop.Resetting += () =>
            {
                s_Locales = null;
                s_Selected = null;
                s_Tables.Clear();
                SelectedLocaleChanged = null;
            };
        }

        static string Root => Path.Combine(Application.dataPath, "Localization");

        /// <summary>Raised when SelectedLocale changes to another locale.</summary>
        public static event Action<Locale> SelectedLocaleChanged;

        public static LocalesProvider AvailableLocales
        {
            get
            {
                if (s_Locales != null) return s_Locales;
                s_Locales = new LocalesProvider();
                if (Directory.Exists(Root))
                    foreach (var dir in Directory.GetDirectories(Root).OrderBy(d => Path.GetFileName(d), StringComparer.Ordinal))
                        s_Locales.Locales.Add(Locale.CreateLocale(Path.GetFileName(dir)));
                return s_Locales;
            }
        }

        /// <summary>
        /// The locale strings are read in. Until one is set, the first read picks the system language's locale if
        /// offered, else the first one, as Unity's startup selectors do.
        /// </summary>
        public static Locale SelectedLocale
        {
            get
            {
                if (s_Selected == null)
                {
                    var system = Locale.CreateLocale(Application.systemLanguage).Identifier;
                    s_Selected = AvailableLocales.GetLocale(system) ?? AvailableLocales.Locales.FirstOrDefault();
                }
                return s_Selected;
            }
            set
            {
                if (ReferenceEquals(s_Selected, value)) return;
                s_Selected = value;
                SelectedLocaleChanged?.Invoke(value);
            }
        }

        /// <summary>The entries of a locale's table, or null when the locale has no such table.</summary>
        internal static Dictionary<string, string> GetStringTable(Locale locale, string table)
        {
            if (locale == null || string.IsNullOrEmpty(table)) return null;
            var id = (locale.Identifier.Code, table);
            if (!s_Tables.TryGetValue(id, out var entries))
            {
                string file = Path.Combine(Root, locale.Identifier.Code, table + ".json");
                entries = File.Exists(file) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file)) : null;
                s_Tables[id] = entries;
            }
            return entries;
        }
    }
}
