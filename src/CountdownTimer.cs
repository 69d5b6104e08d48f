/*
 * Counts a TextMeshPro number from a start value to _endNumber over a set duration using one
 * DOTween sequence. It pulses the text each time the shown integer changes and flashes it red at
 * the end. The start value is either the current calendar year or _startNumber, and
 * UpdateStartNumber recomputes it in Awake, OnEnable, Start and before each countdown. Starting a
 * new countdown kills the running one. OnValidate previews the start number in the editor.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;

public class CountdownTimer : MonoBehaviour
{
    [Header("Ссылки")]
    [SerializeField] private TMP_Text _text;
    
    [Header("Настройки")]
    [SerializeField] private float _duration = 5f;
    [SerializeField] private bool _useCurrentYearAsStart = true;
    [SerializeField] private int _startNumber = 2025;
    /// <summary>
    /// Nothing requires this to be below the start; a larger value makes the tween count upwards.
    /// </summary>
    [SerializeField] private int _endNumber = 1907;
    
    [Header("Визуальные эффекты")]
    [SerializeField] private float _punchScale = 0.2f;
    [SerializeField] private float _punchDuration = 0.3f;
    [SerializeField] private int _vibrato = 3;
    
    private Sequence _countdownSequence;
    private int _currentStartNumber;

    private void Awake()
    {
        UpdateStartNumber();
    }

    private void OnEnable()
    {
        UpdateStartNumber();
    }

    private void Start()
    {
        UpdateStartNumber();
    }

    private void UpdateStartNumber()
    {
        if (_useCurrentYearAsStart)
        {
            _currentStartNumber = System.DateTime.Now.Year;
        }
        else
        {
            _currentStartNumber = _startNumber;
        }
    }

    public void StartCountdown()
    {
        StartCountdown(_duration);
    }

    public void StartCountdown(float customDuration)
    {
        UpdateStartNumber();

        if (_countdownSequence != null && _countdownSequence.IsActive())
        {
            _countdownSequence.Kill();
        }
        
        _countdownSequence = DOTween.Sequence();
        
        // The tween interpolates floats from the start to the end value; with InOutCubic the
        // numbers change slowly at both ends and quickly in the middle.
        _countdownSequence.Append(DOTween.To(() => _currentStartNumber, x => {
            string shown = _text.text;
            // FloorToInt means 2024.6 shows as 2024, so the displayed integer drops as soon as the
            // value passes below it.
            _text.text = Mathf.FloorToInt(x).ToString();
            
            // A punch starts only when the shown number changes, not on every setter call.
            if (_text.text != shown)
            {
                _text.transform.DOPunchScale(Vector3.one * _punchScale, _punchDuration, _vibrato)
                    .SetEase(Ease.OutQuad);
            }
        }, _endNumber, customDuration).SetEase(Ease.InOutCubic));
        
        // The final punch is twice the normal strength; the two-loop yoyo turns the text red and
        // back over one second in total.
        _countdownSequence.OnComplete(() =>
        {
            _text.transform.DOPunchScale(Vector3.one * _punchScale * 2f, 0.5f, 5)
                .SetEase(Ease.OutBounce);
            
            _text.DOColor(Color.red, 0.5f).SetLoops(2, LoopType.Yoyo);
        });
        
        _countdownSequence.Play();
    }

    public void StopCountdown()
    {
        if (_countdownSequence != null && _countdownSequence.IsActive())
        {
            _countdownSequence.Kill();
        }
    }

    public void ResetCounter()
    {
        StopCountdown();
        UpdateStartNumber();
        // Scale and colour are reset directly, to 1 and to white, whatever the text's colour was
        // before.
        _text.text = _currentStartNumber.ToString();
        _text.transform.localScale = Vector3.one;
        _text.color = Color.white;
    }

    public void SetUseCurrentYear(bool useCurrentYear)
    {
        _useCurrentYearAsStart = useCurrentYear;
        UpdateStartNumber();
        // The display is only rewritten when no countdown is running, so a count in progress is
        // not overwritten.
        if (_countdownSequence == null || !_countdownSequence.IsActive())
        {
            _text.text = _currentStartNumber.ToString();
        }
    }

    public void SetCustomStartNumber(int customNumber)
    {
        _useCurrentYearAsStart = false;
        _startNumber = customNumber;
        UpdateStartNumber();
        if (_countdownSequence == null || !_countdownSequence.IsActive())
        {
            _text.text = _currentStartNumber.ToString();
        }
    }

    public int GetCurrentStartNumber()
    {
        return _currentStartNumber;
    }

    private void OnValidate()
    {
        if (_text == null)
        {
            _text = GetComponent<TMP_Text>();
        }
        // Only outside play mode, so inspector edits during play do not overwrite the live count.
        if (Application.isEditor && !Application.isPlaying)
        {
            int previewNumber = _useCurrentYearAsStart ? System.DateTime.Now.Year : _startNumber;
            if (_text != null)
            {
                _text.text = previewNumber.ToString();
            }
        }
    }

    private void OnDestroy()
    {
        if (_countdownSequence != null && _countdownSequence.IsActive())
        {
            _countdownSequence.Kill();
        }
    }
}
