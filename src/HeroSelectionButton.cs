/*
 * Shows one hero's portrait, name, bio, health, hand size and characteristics on a menu button,
 * and reports a click to the MainMenuManager that set it up. Initialize stores the manager and
 * hero and fills the UI. The same fill runs again on enable and on every locale change, so the
 * localized name and bio follow the language. The manager turns the highlight on and off through
 * SetSelected.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;
using TMPro;

public class HeroSelectionButton : MonoBehaviour
{
    [SerializeField]
    private Image heroImage;
    [SerializeField]
    private TextMeshProUGUI heroNameText;
    [SerializeField]
    private TextMeshProUGUI healthText;
    [SerializeField]
    private TextMeshProUGUI handSizeText;
    [SerializeField]
    private TextMeshProUGUI heroBioText;
    [SerializeField]
    private TextMeshProUGUI strengthText;
    [SerializeField]
    private TextMeshProUGUI agilityText;
    [SerializeField]
    private TextMeshProUGUI intelligenceText;
    [SerializeField]
    private TextMeshProUGUI willpowerText;
    [SerializeField]
    private TextMeshProUGUI EloquenceText;
    [SerializeField]
    private Image selectionHighlight;
    [SerializeField]
    private Button button;

    private MainMenuManager menuManager;
    private HeroData heroData;

    public HeroData HeroData => heroData;

    /// <summary>
    /// The handler is added in Start and removed in OnDestroy, so the static event stops calling
    /// this button once it is destroyed.
    /// </summary>
    private void Start()
    {
        // Subscribe to locale changes
        LocalizationSettings.SelectedLocaleChanged += OnLocaleChanged;
    }

    private void OnLocaleChanged(Locale locale)
    {
        // Reinitialize UI to update localized strings
        InitializeUI();
    }

    private void OnDestroy()
    {
        // Unsubscribe from locale changes
        LocalizationSettings.SelectedLocaleChanged -= OnLocaleChanged;
    }

    public void Initialize(MainMenuManager manager, HeroData data)
    {
        menuManager = manager;
        heroData = data;

        // Set up the button click event
        if (button != null)
        {
            // Clearing first keeps repeated Initialize calls from stacking handlers, which would
            // otherwise call SelectHero several times per click.
            button.onClick.RemoveAllListeners();
            button.onClick.AddListener(OnClick);
        }

        InitializeUI();
    }

    /// <summary>
    /// This can run before Initialize; with no hero data yet, only the highlight is hidden.
    /// </summary>
    private void OnEnable()
    {
        // Initialize UI when the button becomes active
        InitializeUI();
    }

    /// <summary>
    /// Every refresh also hides the highlight, so after a locale change or re-enable the manager
    /// has to call SetSelected again to show the current choice.
    /// </summary>
    private void InitializeUI()
    {
        if (heroData != null)
        {
            // Set hero name
            if (heroNameText != null)
                heroNameText.text = heroData.LocalizedName.GetLocalizedString();

            // Set health
            if (healthText != null)
                healthText.text = heroData.Health.ToString();

            // Set bio
            if (heroBioText != null)
                heroBioText.text = heroData.LocalizedBio.GetLocalizedString();

            // Set image
            if (heroImage != null && heroData.Image != null)
                heroImage.sprite = heroData.Image;

            // Set main attributes
            if (strengthText != null)
                strengthText.text = heroData.Strength.ToString();
            if (agilityText != null)
                agilityText.text = heroData.Agility.ToString();
            if (intelligenceText != null)
                intelligenceText.text = heroData.Intelligence.ToString();
            if (willpowerText != null)
                willpowerText.text = heroData.Willpower.ToString();
            if (EloquenceText != null)
                EloquenceText.text = heroData.Eloquence.ToString();

            // Set hand size
            if (handSizeText != null)
                handSizeText.text = heroData.CardsInHand.ToString();
        }

        // Initialize selection highlight to inactive
        if (selectionHighlight != null)
            selectionHighlight.gameObject.SetActive(false);
    }

    public void OnClick()
    {
        // Does nothing when Initialize has not supplied a manager.
        menuManager?.SelectHero(heroData);
    }

    public void SetSelected(bool selected)
    {
        if (selectionHighlight != null)
            selectionHighlight.gameObject.SetActive(selected);
    }
}
