/*
 * Tracks a chaos level capped at maxChaos and shows it on a slider and as rounded text. Each
 * increase plays a random clip, sets a target and animates the shown value toward it over 0.5 s. A
 * separate timer checks, 0.5 s later, whether chaos has reached the cap while an intrigue is
 * active, and if so blocks the game and resolves the intrigue card through StoryManager.
 * ResetChaos stops the animation and zeroes both values.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections;

/// <summary>
/// Менеджер для управления хаосом в игре
/// </summary>
public class ChaosManager : Singleton<ChaosManager>
{
    private int maxChaos = 10;
    
    [Header("UI")]
    [SerializeField] private Slider chaosSlider;
    [SerializeField] private TMP_Text chaosText;
	[SerializeField] private AudioClip[] chaosClips;
    
    // Текущий уровень хаоса
    private float currentChaos = 0f;
    // Целевой уровень хаоса для анимации
    private float targetChaos = 0f;
    // Текущая корутина анимации
    private Coroutine currentAnimation = null;

    void Start()
    {
        UpdateUI();
    }
    
    // Увеличить уровень хаоса на указанное значение
    public void IncreaseChaos(int amount = 1)
    {
        // The target builds on currentChaos, which mid-animation holds the partly lerped value, so
        // a second call starts from where the bar is now; current 9, amount 3 and max 10 give a
        // target of 10.
        targetChaos = Mathf.Min(currentChaos + amount, maxChaos);
		Singleton<SoundSystem>.Instance.ui_audioAS.PlayOneShot(chaosClips[Random.Range(0, chaosClips.Length)]);
        if (currentAnimation != null)
        {
            StopCoroutine(currentAnimation);
        }
        
        // Replacing the previous animation keeps a single lerp writing currentChaos. The threshold
        // check is not tracked, so each call schedules its own.
        currentAnimation = StartCoroutine(AnimateChaosIncrease());
        StartCoroutine(CheckIntrigueAfterAnimation());
    }
    
    // Анимация увеличения хаоса
    private IEnumerator AnimateChaosIncrease()
    {
        float duration = 0.5f;
        float elapsed = 0f;
        float startChaos = currentChaos;
        
        while (elapsed < duration)
        {
            elapsed += Time.deltaTime;
            // On the last frame t can pass 1; Mathf.Lerp clamps it, and the assignment after the
            // loop snaps to the exact target.
            float t = elapsed / duration;
            currentChaos = Mathf.Lerp(startChaos, targetChaos, t);
            UpdateUI();
            yield return null;
        }
        
        currentChaos = targetChaos;
        UpdateUI();
    }
    
    // Проверка интриги после анимации
    private IEnumerator CheckIntrigueAfterAnimation()
    {
        // Waits as long as the increase animation lasts before testing the cap.
        yield return new WaitForSeconds(0.5f);
        CheckIntrigueThreshold();
    }
    
    public void SetMaxChaos(int newMax)
    {
        // currentChaos is not clamped to a lower new max; a value above it still passes the >=
        // test.
        maxChaos = newMax;
        if (chaosSlider != null)
        {
            chaosSlider.maxValue = maxChaos;
        }
        UpdateUI();
    }
    
    public void ResetChaos()
    {
        // A running animation is stopped, so it cannot push the value back toward the old target.
        if (currentAnimation != null)
        {
            StopCoroutine(currentAnimation);
            currentAnimation = null;
        }
        currentChaos = 0;
        targetChaos = 0;
        UpdateUI();
    }
    
    private void UpdateUI()
    {
        if (chaosSlider != null)
        {
            chaosSlider.value = currentChaos;
        }
        
        if (chaosText != null)
        {
            // currentChaos is fractional during the animation, so 3.6 shows as 4.
            chaosText.text = Mathf.RoundToInt(currentChaos).ToString();
        }
    }
    
    // Проверка достижения порога хаоса для разрешения интриги
    private void CheckIntrigueThreshold()
    {
        var storyManager = Singleton<StoryManager>.Instance;
        if (storyManager != null && storyManager.HasActiveIntrigue() && currentChaos >= maxChaos)
        {
			storyManager.ForceBlockGame();
            storyManager.ResolveIntrigueCard();
        }
    }
    
    public float GetCurrentChaos()
    {
        return currentChaos;
    }
    
    public int GetMaxChaos()
    {
        return maxChaos;
    }
}
