/*
 * Selects the active localization locale at startup and then starts the first scene transition.
 * Start launches a coroutine that waits one frame. It then restores the locale code saved under
 * the "Language" preference key if an available locale has that code. Otherwise it falls back to
 * the system language or to the first available locale, and saves whichever it picks. Only after a
 * locale is chosen does it load the "Session" and "Menu" scenes through the scene controller.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;
using System.Linq;

public class CoreManager : MonoBehaviour
{
    private void Start()
    {
        StartCoroutine(DelayedTransition());
    }

    private IEnumerator DelayedTransition()
    {
        // Defers the locale and scene work by one frame after Start.
        yield return null;

        const string Language = "Language";
        if (PlayerPrefs.HasKey(Language))
        {
            string savedLocaleCode = PlayerPrefs.GetString(Language);
            // Matches on the exact code string. A saved code that matches no available locale gets
            // the same fallback as having no saved key.
            var locale = LocalizationSettings.AvailableLocales.Locales
                .FirstOrDefault(l => l.Identifier.Code == savedLocaleCode);

            if (locale != null)
            {
                LocalizationSettings.SelectedLocale = locale;
            }
            else
            {
                SetSystemDefaultLanguage();
            }
        }
        else
        {
            SetSystemDefaultLanguage();
        }

        Singleton<SceneController>.Instance.NewTransition()
            .Load("Session", "Session")
            .Load("Menu", "MainMenu")
            .Perform();
    }

    private void SetSystemDefaultLanguage()
    {
        Locale systemLocale = Locale.CreateLocale(Application.systemLanguage);

        Locale matchingLocale = LocalizationSettings.AvailableLocales.Locales
            .FirstOrDefault(l => l.Identifier == systemLocale.Identifier);

        if (matchingLocale != null)
        {
            LocalizationSettings.SelectedLocale = matchingLocale;
            PlayerPrefs.SetString("Language", matchingLocale.Identifier.Code);
        }
        else
        {
            // Reached when the device language has no matching locale. If the locale list is
            // empty, nothing is selected or saved.
            Locale defaultLocale = LocalizationSettings.AvailableLocales.Locales.FirstOrDefault();
            if (defaultLocale != null)
            {
                LocalizationSettings.SelectedLocale = defaultLocale;
                PlayerPrefs.SetString("Language", defaultLocale.Identifier.Code);
            }
        }
    }
}
