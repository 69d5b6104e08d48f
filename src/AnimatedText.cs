/*
 * Watches a TextMeshPro text on the same GameObject and, whenever its text changes, raises change
 * events and plays a scale pulse, adding a colour flash when the numeric value rises or falls.
 * Update compares the live text with lastTextValue. HandleTextChange strips the configured prefix
 * and suffix and every character that is not a digit or minus sign, then tries to parse an int. A
 * parsed value is compared with lastNumericValue to choose the increase, decrease or base
 * animation, while unparsable text gets only the base pulse and leaves lastNumericValue untouched.
 * Awake must find a TMP_Text, since the other methods use it without a null check.
 */
using System.Text.RegularExpressions;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class AnimatedText : MonoBehaviour
{
    [Header("Text Settings")]
    [SerializeField] private string prefix = "";
    [SerializeField] private string suffix = "";
    
    [Header("Scale Animation")]
    [SerializeField] private bool enableScaleAnimation = true;
    /// <summary>
    /// Total time of one pulse, split evenly between growing and shrinking: 0.3 gives 0.15 seconds
    /// each way.
    /// </summary>
    [SerializeField] private float scaleDuration = 0.3f;
    /// <summary>
    /// Peak scale of a pulse; every pulse starts from scale 1 and returns to it.
    /// </summary>
    [SerializeField] private float scaleMultiplier = 1.2f;
    [SerializeField] private Ease scaleEase = Ease.OutBack;
    
    [Header("Color Animation")]
    [SerializeField] private bool enableColorAnimation = true;
    [SerializeField] private Color increaseColor = Color.green;
    [SerializeField] private Color decreaseColor = Color.red;
    /// <summary>
    /// Split the same way as the scale duration: 0.5 gives 0.25 seconds towards the flash colour
    /// and 0.25 back.
    /// </summary>
    [SerializeField] private float colorDuration = 0.5f;
    
    [Header("Events")]
    public UnityEvent<string> OnTextChanged;
    public UnityEvent OnTextIncrease;
    public UnityEvent OnTextDecrease;
    
    private TMP_Text textComponent;
    private string lastTextValue = "";
    /// <summary>
    /// Starts at 0, so if the initial text does not parse, the first numeric text is compared with
    /// 0.
    /// </summary>
    private int lastNumericValue = 0;
    private Tween currentScaleTween;
    private Tween currentColorTween;
    /// <summary>
    /// Captured once in Awake; each flash starts from and returns to this colour, so a colour set
    /// elsewhere later is overwritten by the next flash.
    /// </summary>
    private Color originalColor;
    
    private void Awake()
    {
        textComponent = GetComponent<TMP_Text>();
        originalColor = textComponent.color;
        
        lastTextValue = textComponent.text;
        // With prefix "Gold: ", the text "Gold: 120" cleans to "120" and lastNumericValue becomes
        // 120.
        if (int.TryParse(CleanText(textComponent.text), out int value))
        {
            lastNumericValue = value;
        }
    }
    
    void Update()
    {
        // Polling means changes made elsewhere are seen at most a frame late, and a change
        // reverted within the same frame is never seen.
        if (textComponent.text != lastTextValue)
        {
            string newText = textComponent.text;
            HandleTextChange(newText);
            lastTextValue = newText;
        }
    }
    
    private void HandleTextChange(string newText)
    {
        // Fires for every change, numeric or not, before the animation is chosen.
        OnTextChanged?.Invoke(newText);
        
        // Parsing fails on text with no digits (it cleans to ""), on a minus sign that is not
        // leading such as "5-3", and on values outside the int range; all of these get the base
        // pulse.
        if (int.TryParse(CleanText(newText), out int newValue))
        {
            HandleNumericChange(newValue);
        }
        else
        {
            PlayBaseAnimation();
        }
    }
    
    private void HandleNumericChange(int newValue)
    {
        if (newValue > lastNumericValue)
        {
            PlayIncreaseAnimation();
            OnTextIncrease?.Invoke();
        }
        else if (newValue < lastNumericValue)
        {
            PlayDecreaseAnimation();
            OnTextDecrease?.Invoke();
        }
        else
        {
            PlayBaseAnimation();
        }
        
        // Stored after the comparison so the next change is measured against this one; an equal
        // value still gets the base pulse.
        lastNumericValue = newValue;
    }
    
    private void PlayBaseAnimation()
    {
        if (enableScaleAnimation)
        {
            PlayScaleAnimation(1f, scaleMultiplier);
        }
    }
    
    private void PlayIncreaseAnimation()
    {
        if (enableScaleAnimation)
        {
            PlayScaleAnimation(1f, scaleMultiplier);
        }
        
        if (enableColorAnimation)
        {
            PlayColorAnimation(increaseColor);
        }
    }
    
    private void PlayDecreaseAnimation()
    {
        if (enableScaleAnimation)
        {
            PlayScaleAnimation(1f, scaleMultiplier);
        }
        
        if (enableColorAnimation)
        {
            PlayColorAnimation(decreaseColor);
        }
    }
    
    private void PlayScaleAnimation(float fromScale, float toScale)
    {
        // Killing the running tween stops overlapping pulses from compounding the scale; the
        // return tween in OnComplete is tracked too.
        currentScaleTween?.Kill();
        
        // Snapping to the start scale first makes an interrupted pulse restart from 1 instead of
        // from its mid-pulse size.
        textComponent.transform.localScale = Vector3.one * fromScale;
        
        currentScaleTween = textComponent.transform
            .DOScale(toScale, scaleDuration * 0.5f)
            .SetEase(scaleEase)
            .OnComplete(() =>
            {
                currentScaleTween = textComponent.transform.DOScale(fromScale, scaleDuration * 0.5f).SetEase(scaleEase);
            });
    }
    
    private void PlayColorAnimation(Color targetColor)
    {
        currentColorTween?.Kill();
        
        // Resetting first means a flash that interrupts another always begins from the captured
        // colour.
        textComponent.color = originalColor;
        
        currentColorTween = textComponent.DOColor(targetColor, colorDuration * 0.5f)
            .OnComplete(() => {
                currentColorTween = textComponent.DOColor(originalColor, colorDuration * 0.5f);
            });
    }
    
    private string CleanText(string text)
    {
        string cleaned = text;
        
        if (!string.IsNullOrEmpty(prefix) && cleaned.StartsWith(prefix))
        {
            cleaned = cleaned.Substring(prefix.Length);
        }
        
        if (!string.IsNullOrEmpty(suffix) && cleaned.EndsWith(suffix))
        {
            cleaned = cleaned.Substring(0, cleaned.Length - suffix.Length);
        }
        
        // Only digits and '-' survive, so "1,250" becomes "1250" and "3.5" becomes "35".
        return Regex.Replace(cleaned, @"[^\d-]", "");
    }
    
    public void ForceUpdateAnimation()
    {
        // Re-runs the handling on the current text; OnTextChanged fires again, and an unchanged
        // number matches lastNumericValue, so it gets the base pulse.
        HandleTextChange(textComponent.text);
    }
    
    public void SetTextWithAnimation(string newText)
    {
        textComponent.text = newText;
        // Handled immediately here and recorded, so Update does not handle it a second time.
        HandleTextChange(newText);
        lastTextValue = newText;
    }
    
    public void SetNumericValueWithAnimation(int newValue)
    {
        // Wrapping the number in the prefix and suffix lets CleanText strip them back to exactly
        // newValue.
        string newText = $"{prefix}{newValue}{suffix}";
        SetTextWithAnimation(newText);
    }
    
    void OnDestroy()
    {
        // The return tweens started in OnComplete are stored in these same fields, so whichever
        // half is running gets killed.
        currentScaleTween?.Kill();
        currentColorTween?.Kill();
    }
}
