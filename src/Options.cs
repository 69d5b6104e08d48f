/*
 * Loads the player's saved settings (language, display mode, resolution, vsync, card narration and
 * master volume) from PlayerPrefs, applies them, and sets the dropdowns and toggles to match.
 * InitOptions does this once, from Awake. The public Set methods are UI callbacks that each apply
 * one change and write it back under the same keys. Dropdown indexes map straight to the
 * resolutions array, the locale list and the fullscreen mode order, so each list and its dropdown
 * options must be built in the same order. A locale change updates the language selection and the
 * translated fullscreen labels.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;
using UnityEngine.UI;

public class Options : MonoBehaviour
{
    private const string ResolutionWidth = "ResolutionWidth";
    private const string ResolutionHeight = "ResolutionHeight";
    private const string FullScreen = "FullScreen";
    private const string SoundVolume = "SoundVolume";
    private const string Language = "Language";
    private const string VSync = "vSync";
    private const string CardNarration = "CardNarration";

    /// <summary>
    /// Guards InitOptions so the locale event is subscribed and the dropdowns are filled only once,
    /// even if it is also called from elsewhere.
    /// </summary>
    private bool _initialized;
    
    /// <summary>
    /// Null until InitOptions runs; SetResolution indexes it with the dropdown value.
    /// </summary>
    Resolution[] resolutions;
    
    [SerializeField] private LocalizedString fullscreenLocString;
    [SerializeField] private LocalizedString windowedLocString;
    [SerializeField] private LocalizedString fullscreenWindowLocString;

    public AudioMixer audioMixer;
    public Slider volumeSlider;
    public TMP_Dropdown resolutionDropdown;
    public TMP_Dropdown fullscreenDropdown;
    public TMP_Dropdown languageDropdown;
    public Toggle _vSync;
    public Toggle _cardNarration;

    public void InitOptions()
    {
        if (_initialized)
            return;
        
        _initialized = true;
        
        // If no locale code is saved, or the saved code no longer matches an available locale, the
        // language falls back to the system language.
        if (PlayerPrefs.HasKey(Language))
        {
            string savedLocaleCode = PlayerPrefs.GetString(Language);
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
        
        // Runs after the locale has been chosen above.
        FillFullscreen();
        FillLanguages();

        // Screen.resolutions can list one size several times at different refresh rates. Keeping
        // only distinct width and height pairs leaves one entry per size, so 1920x1080 at 60 Hz
        // and at 144 Hz become a single option. The rebuilt Resolution keeps only the size.
        resolutions = Screen.resolutions
            .Select(r => new Vector2Int(r.width, r.height))
            .Distinct()
            .Select(r => new Resolution { width = r.x, height = r.y })
            .ToArray();

        resolutionDropdown.ClearOptions();
        List<string> options = new List<string>();
        
        int currentResolutionIndex = 0;

        for (int i = 0; i < resolutions.Length; i++)
        {
            string option = resolutions[i].width + " x " + resolutions[i].height;
            options.Add(option);

            // The saved size, else the current one, is preselected (index 0 if not in the list):
            // setting the value below calls SetResolution, which saves the preselected size.
            if (resolutions[i].width == PlayerPrefs.GetInt(ResolutionWidth, Screen.currentResolution.width) &&
                resolutions[i].height == PlayerPrefs.GetInt(ResolutionHeight, Screen.currentResolution.height))
            {
                currentResolutionIndex = i;
            }
        }

        resolutionDropdown.AddOptions(options);
        resolutionDropdown.value = currentResolutionIndex;
        resolutionDropdown.RefreshShownValue();

        // Selects the saved size again if it is in the list; if it is not, the earlier
        // preselection stays.
        if (PlayerPrefs.HasKey(ResolutionWidth) && PlayerPrefs.HasKey(ResolutionHeight))
        {
            int savedWidth = PlayerPrefs.GetInt(ResolutionWidth);
            int savedHeight = PlayerPrefs.GetInt(ResolutionHeight);

            int savedResIndex = System.Array.FindIndex(resolutions,
                x => x.width == savedWidth && x.height == savedHeight);

            if (savedResIndex != -1)
            {
                resolutionDropdown.value = savedResIndex;
            }
        }

        if (PlayerPrefs.HasKey(VSync))
        {
            QualitySettings.vSyncCount = PlayerPrefs.GetInt(VSync);
        }
        // The toggle shows on only when vSyncCount is exactly 1; a count of 2 shows it off.
        _vSync.isOn = QualitySettings.vSyncCount == 1;

        if (PlayerPrefs.HasKey(CardNarration))
        {
            _cardNarration.isOn = PlayerPrefs.GetInt(CardNarration) == 1;
        }
        else
        {
            // Card narration defaults to on when nothing has been saved.
            _cardNarration.isOn = true;
        }


        // Without a saved volume, the mixer and the slider keep their own defaults.
        if (PlayerPrefs.HasKey(SoundVolume))
        {
            float volume = PlayerPrefs.GetFloat(SoundVolume);
            volumeSlider.value = volume;
            SetVolume(volume);
            // Writes the same volume to the mixer again 300 ms later, after the immediate
            // SetVolume call.
            DelayedUpdateVolume(volume);
        }
        
        // SelectedLocaleChanged is a static event, so OnDestroy removes this handler to avoid
        // calls into a destroyed object.
        LocalizationSettings.SelectedLocaleChanged += OnLocalizationChanged;
    }

    /// <summary>
    /// Picks the locale that matches the OS language, otherwise the first available one, and saves
    /// its code. If there are no locales at all, nothing is selected or saved.
    /// </summary>
    private void SetSystemDefaultLanguage()
    {
        Locale systemLocale = Locale.CreateLocale(Application.systemLanguage);
        var preferredLocale = LocalizationSettings.AvailableLocales.Locales
            .FirstOrDefault(l => l.Identifier == systemLocale.Identifier);

        if (preferredLocale != null)
        {
            LocalizationSettings.SelectedLocale = preferredLocale;
            PlayerPrefs.SetString(Language, preferredLocale.Identifier.Code);
        }
        else
        {
            var availableLocale = LocalizationSettings.AvailableLocales.Locales.FirstOrDefault();
            if (availableLocale != null)
            {
                LocalizationSettings.SelectedLocale = availableLocale;
                PlayerPrefs.SetString(Language, availableLocale.Identifier.Code);
            }
        }
    }
    private void Awake()
    {
        InitOptions();
    }

    private void OnDestroy()
    {
        LocalizationSettings.SelectedLocaleChanged -= OnLocalizationChanged;
    }

    /// <summary>
    /// async void: nothing awaits it, and the mixer write runs after the delay whatever happened in
    /// between.
    /// </summary>
    private async void DelayedUpdateVolume(float volume)
    {
        await Task.Delay(300);
        audioMixer.SetFloat("MasterVolume", volume);
    }

    public void SetVSync(bool vSync)
    {
        int vSyncVal = vSync ? 1 : 0;
        QualitySettings.vSyncCount = vSyncVal;
        PlayerPrefs.SetInt(VSync, vSyncVal);
    }

    public void SetCardNarration(bool cardNarration)
    {
        int value = cardNarration ? 1 : 0;
        PlayerPrefs.SetInt(CardNarration, value);
    }


    /// <summary>
    /// The slider value goes unchanged to the mixer's MasterVolume parameter, so the slider range
    /// must be in that parameter's units.
    /// </summary>
    public void SetVolume(float volume)
    {
        audioMixer.SetFloat("MasterVolume", volume);
        PlayerPrefs.SetFloat(SoundVolume, volume);
    }

    public void SetFullscreen(int fullscreenIndex)
    {
        // Maps the dropdown index to FullScreenMode. Index 0 is ExclusiveFullScreen and 1 is
        // FullScreenWindow, by their enum values, while 2 is mapped to Windowed because the enum's
        // value 2 is MaximizedWindow.
        Screen.fullScreenMode = fullscreenIndex == 2 ? FullScreenMode.Windowed : (FullScreenMode)fullscreenIndex;
        PlayerPrefs.SetInt(FullScreen, fullscreenIndex);
    }

    public void SetResolution(int resolutionIndex)
    {
        Resolution resolution = resolutions[resolutionIndex];
        // Keeps the current fullscreen flag; resolutionIndex must lie within resolutions.
        Screen.SetResolution(resolution.width, resolution.height, Screen.fullScreen);

        PlayerPrefs.SetInt(ResolutionWidth, resolution.width);
        PlayerPrefs.SetInt(ResolutionHeight, resolution.height);
    }

    /// <summary>
    /// Filled by FillLanguages in the same order as the language dropdown options, so a dropdown
    /// index picks the same locale here.
    /// </summary>
    private List<Locale> _availableLocales = new List<Locale>();

    public void SetLanguage(int languageIndex)
    {
        // Indexes outside the list are ignored, including any that arrive before FillLanguages has
        // run.
        if (languageIndex < 0 || languageIndex >= _availableLocales.Count)
            return;

        var locale = _availableLocales[languageIndex];

        LocalizationSettings.SelectedLocale = locale;

        PlayerPrefs.SetString(Language, locale.Identifier.Code);
    }

    private void FillLanguages()
    {
        _availableLocales = LocalizationSettings.AvailableLocales.Locales;
        languageDropdown.ClearOptions();

        var options = new List<string>();
        foreach (var locale in _availableLocales)
        {
            options.Add(locale.LocaleName);
        }

        languageDropdown.AddOptions(options);
        UpdateLanguageDropdown();
    }

    private void UpdateLanguageDropdown()
    {
        var currentLocale = LocalizationSettings.SelectedLocale;
        // If the selected locale is not in the list, the dropdown keeps its current value.
        int selectedIndex = _availableLocales.IndexOf(currentLocale);
        if (selectedIndex >= 0)
        {
            languageDropdown.value = selectedIndex;
            languageDropdown.RefreshShownValue();
        }
    }
    
    private void FillFullscreen()
    {
        fullscreenDropdown.ClearOptions();
        var options = new List<string>
        {
            fullscreenLocString.GetLocalizedString(), 
            fullscreenWindowLocString.GetLocalizedString(), 
            windowedLocString.GetLocalizedString()
        };
        fullscreenDropdown.AddOptions(options);
        // The option order must match the mapping in SetFullscreen. Without a saved value, the
        // first option is shown.
        fullscreenDropdown.value = PlayerPrefs.GetInt(FullScreen, 0);
        fullscreenDropdown.RefreshShownValue();
    }
    

    /// <summary>
    /// Rebuilding the fullscreen options reads their localized labels again in the new language and
    /// restores the saved selection.
    /// </summary>
    private void OnLocalizationChanged(Locale locale)
    {
        UpdateLanguageDropdown();
        FillFullscreen();
    }
}
