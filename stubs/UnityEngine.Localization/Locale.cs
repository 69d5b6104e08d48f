// Stand-in for UnityEngine.Localization.Locale and LocaleIdentifier (Unity Localization): a language the game offers, known by its code.
using System;
using System.Globalization;
using System.Linq;

namespace UnityEngine.Localization
{
    /// <summary>A locale code such as "en" or "ru"; two identifiers are equal when their codes are.</summary>
    [Serializable]
    public struct LocaleIdentifier : IEquatable<LocaleIdentifier>
    {
        [SerializeField] string m_Code;

        public LocaleIdentifier(string code) { m_Code = code; }

        public string Code => m_Code ?? "";

        public bool Equals(LocaleIdentifier other) => Code == other.Code;
        public override bool Equals(object obj) => obj is LocaleIdentifier other && Equals(other);
        public override int GetHashCode() => Code.GetHashCode();
        public static bool operator ==(LocaleIdentifier a, LocaleIdentifier b) => a.Equals(b);
        public static bool operator !=(LocaleIdentifier a, LocaleIdentifier b) => !a.Equals(b);
        public static implicit operator LocaleIdentifier(string code) => new LocaleIdentifier(code);
    }

    /// <summary>A locale; its name is the language's English name with the code, e.g. "Russian (ru)".</summary>
    public class Locale : ScriptableObject
    {
        [SerializeField] LocaleIdentifier m_Identifier;
        [SerializeField] string m_LocaleName;

        public LocaleIdentifier Identifier
        {
            get => m_Identifier;
            set => m_Identifier = value;
        }

        public string LocaleName
        {
            get => m_LocaleName;
            set => m_LocaleName = value;
        }

        /// <summary>A locale for a code; the name comes from the culture the code names.</summary>
        public static Locale CreateLocale(string code)
        {
            var locale = CreateInstance<Locale>();
            locale.m_Identifier = new LocaleIdentifier(code);
            locale.m_LocaleName = $"{CultureInfo.GetCultureInfo(code).EnglishName} ({code})";
            locale.name = locale.m_LocaleName;
            return locale;
        }

        /// <summary>A locale for one of Unity's system languages: the neutral culture of that English name ("English" gives "en").</summary>
        public static Locale CreateLocale(SystemLanguage language)
        {
            string code = language switch
            {
                SystemLanguage.ChineseSimplified => "zh-Hans",
                SystemLanguage.ChineseTraditional => "zh-Hant",
                SystemLanguage.Unknown => "",
                _ => CultureInfo.GetCultures(CultureTypes.NeutralCultures)
                        .FirstOrDefault(c => c.EnglishName == language.ToString())?.Name ?? ""
            };
            return CreateLocale(code);
        }
    }
}
