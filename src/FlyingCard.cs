/*
 * Animates a card sprite along an arc from one point to another. Initialize must come first: it
 * sets the sprite, stores both ends and leaves the object at the start, at zero scale and fully
 * transparent. AnimateFlight then builds a sequence that pops the card to maxScale, makes it
 * opaque, moves it on the arc while the flight curve drives its scale, and at the end shrinks and
 * hides it.
 */
using UnityEngine;
using DG.Tweening;

public class FlyingCard : MonoBehaviour
{
    [SerializeField] private SpriteRenderer cardSpriteRenderer;
    [SerializeField] private SpriteRenderer iconSpriteRenderer;
    [SerializeField] private SpriteRenderer backgroundSpriteRenderer;

    [SerializeField] private float flightDuration = 0.4f;
    [SerializeField] private float maxScale = 0.3f;
    [SerializeField] private float arcHeight = 1.5f;
    [SerializeField] private AnimationCurve flightCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);
    
    private Vector3 startPosition;
    private Vector3 endPosition;
    
    public void Initialize(Sprite cardSprite, Vector3 startPos, Vector3 endPos)
    {
        if (cardSpriteRenderer != null)
        {
            cardSpriteRenderer.sprite = cardSprite;
        }
        
        startPosition = startPos;
        endPosition = endPos;
        
        transform.position = startPos;
        transform.localScale = Vector3.zero;
        
        // SetAlpha reads cardSpriteRenderer without a check, so that renderer must be assigned;
        // the icon and background renderers are optional.
        SetAlpha(0f);
    }
    
    private void SetAlpha(float alpha)
    {
        Color cardColor = cardSpriteRenderer.color;
        cardColor.a = alpha;
        cardSpriteRenderer.color = cardColor;

        if (iconSpriteRenderer != null)
        {
            Color iconColor = iconSpriteRenderer.color;
            iconColor.a = alpha;
            iconSpriteRenderer.color = iconColor;
        }

        if (backgroundSpriteRenderer != null)
        {
            Color backgroundColor = backgroundSpriteRenderer.color;
            backgroundColor.a = alpha;
            backgroundSpriteRenderer.color = backgroundColor;
        }
    }
    
    /// <summary>
    /// Returns the sequence so callers can chain it or wait on it; with the defaults it lasts 0.1 +
    /// 0.4 + 0.1 = 0.6 s after the delay.
    /// </summary>
    public Sequence AnimateFlight(float delay = 0f)
    {
        Sequence flightSequence = DOTween.Sequence();
        flightSequence.SetDelay(delay);
    
        flightSequence.Append(transform.DOScale(Vector3.one * maxScale, 0.1f));
        flightSequence.AppendCallback(() => {
            SetAlpha(1f);
        });
    
        // Tweens t from 0 to 1 over flightDuration. With both ends at y 0 and arcHeight 1.5, the
        // card is 1.5 units up at t 0.5 and about 1.06 up at t 0.25.
        flightSequence.Append(DOTween.To(t => {
            float x = Mathf.Lerp(startPosition.x, endPosition.x, t);
            // Height goes from the start to the end height, with a sine over t adding up to
            // arcHeight at t = 0.5.
            float y = Mathf.Lerp(startPosition.y, endPosition.y, t) + Mathf.Sin(t * Mathf.PI) * arcHeight;
            float z = Mathf.Lerp(startPosition.z, endPosition.z, t);
            transform.position = new Vector3(x, y, z);
        
            // During the flight the scale comes from the curve, replacing the size set by the 0.1
            // s pop before it.
            float scaleValue = flightCurve.Evaluate(t) * maxScale;
            transform.localScale = Vector3.one * scaleValue;
        }, 0f, 1f, flightDuration));

        flightSequence.Append(transform.DOScale(Vector3.zero, 0.1f));
        flightSequence.AppendCallback(() => {
            SetAlpha(0f);
        });
    
        return flightSequence;
    }
}
