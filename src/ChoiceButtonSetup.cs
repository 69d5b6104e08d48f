/*
 * Drives one choice button on an event card. ChoiceSetup stores the choice and scene references,
 * then sets the button's availability and badges from three rules: enough movement points, the
 * required hero, and a one-time choice not yet made. Execute checks the same rules again at click
 * time, locks every button under the parent and starts ProcessChoiceRoutine. That routine marks
 * the choice, spends points, runs its actions one by one through ActionSystem, resolves an
 * optional dice skill check, then hides the choice. isTriggered stops a second run until OnEnable
 * resets it.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using graphtest;

public class ChoiceButtonSetup : MonoBehaviour
{
    [SerializeField] private TMP_Text textLine;
    [SerializeField] private Button button;
    [SerializeField] private GameObject parentObject;
    [SerializeField] private GameObject panelObject;
    [SerializeField] private SpriteRenderer parentCardSprite;
    [SerializeField] private Color parentCardSpriteColorAfterChoice = new(111, 111, 111);
    
    [SerializeField] private GameObject costBadge;
    [SerializeField] private TMP_Text costText;
    
    [Header("Skill Check Badge")]
    [SerializeField] private GameObject skillCheckBadge;
    [SerializeField] private Image skillIcon;
    [SerializeField] private TMP_Text difficultyText;
    [SerializeField] private Sprite strengthIcon;
    [SerializeField] private Sprite agilityIcon;
    [SerializeField] private Sprite intelligenceIcon;
    [SerializeField] private Sprite willpowerIcon;
    [SerializeField] private Sprite eloquenceIcon;
    
    [Header("Hero Requirement Badge")]
    [SerializeField] private GameObject heroRequirementBadge;
    [SerializeField] private Image heroIcon;
    [SerializeField] private TMP_Text heroNameText;
    
    [Header("One-time Choice Badge")]
    [SerializeField] private GameObject oneTimeChoiceBadge;
    [SerializeField] private Image oneTimeChoiceIcon;
    
    private EventCardView eventCardView;
    /// <summary>
    /// Set by the first accepted Execute; blocks further runs while ProcessChoiceRoutine works.
    /// </summary>
    private bool isTriggered = false;
    private ExtendedCardChoice cardChoice;

    private void OnEnable()
    {
        isTriggered = false; // Сбрасываем состояние при активации
        // Shows the parent again when the button is re-enabled, since ProcessChoiceRoutine
        // deactivates parentObject at its end.
        if (parentObject)
        {
            parentObject.SetActive(true);
        }
    }

    private void Awake()
    {
        eventCardView = GetComponentInParent<EventCardView>();
    }
    
    public void ChoiceSetup(string text, ExtendedCardChoice choice, GameObject parent, 
        SpriteRenderer cardSprite, GameObject choicesPanel)
    {
        // Must run before Execute or RefreshButtonState, because every other method reads
        // cardChoice and these references.
        textLine.text = text;
        cardChoice = choice;
        parentObject = parent;
        parentCardSprite = cardSprite;
        panelObject = choicesPanel;
        
        UpdateButtonAvailability();
        UpdateSkillCheckBadge();
        UpdateHeroRequirementBadge();
        UpdateOneTimeChoiceBadge();
    }
    
    private void UpdateButtonAvailability()
    {
        // Проверка 1: Очки действий
        bool hasEnoughActionPoints = true;
        // The cost rule applies only to a positive requirement, and a null player makes the button
        // unavailable. For example, a cost of 2 with 1 point shows a red 2 and disables the
        // button.
        if (cardChoice.RequiredMovementPoints > 0)
        {
            graphtest.Player player = GameManager.Instance.player;
            hasEnoughActionPoints = player != null && player.currentMovementPoints >= cardChoice.RequiredMovementPoints;
        
            if (costBadge != null)
            {
                costBadge.SetActive(true);
                if (costText != null)
                {
                    costText.text = cardChoice.RequiredMovementPoints.ToString();
                    costText.color = hasEnoughActionPoints ? Color.white : Color.red;
                }
            }
            if (!hasEnoughActionPoints)
            {
                Debug.Log($"Для этого выбора требуется {cardChoice.RequiredMovementPoints} очков действий. У вас: {player?.currentMovementPoints}");
            }
        }
        else if (costBadge != null)
        {
            costBadge.SetActive(false);
        }
     
        // Проверка 2: Герой
        bool meetsHeroRequirement = true;
        if (cardChoice.requiredHero != null)
        {
            HeroData currentHero = GameManager.Instance.player?.heroData;
            // Heroes are compared with ==, so only that requirement object passes; a missing
            // player or hero fails.
            meetsHeroRequirement = currentHero != null && currentHero == cardChoice.requiredHero;
        
            if (!meetsHeroRequirement)
            {
                Debug.Log($"Этот выбор доступен только для героя: {cardChoice.requiredHero.Name}. Текущий герой: {currentHero?.Name}");
            }
        }
     
        // Проверка 3: Одноразовый выбор
        bool isAvailable = true;
        // A one-time choice without a choiceId is never tracked, so it always stays available.
        if (cardChoice.isOneTimeChoice && !string.IsNullOrEmpty(cardChoice.choiceId))
        {
            isAvailable = !ChoiceStateManager.Instance.IsChoiceMade(cardChoice.choiceId);
            if (!isAvailable)
            {
                Debug.Log($"Одноразовый выбор уже был использован: {cardChoice.choiceId}");
            }
        }
        
        // Активируем кнопку только если все условия выполнены
        button.interactable = hasEnoughActionPoints && meetsHeroRequirement && isAvailable;
     
        // Делаем текст серым если кнопка неактивна
        if (textLine != null)
        {
            // Disabled choices get gray text. A used one-time choice also gets the suffix added to
            // ChoiceLine, which replaces the text passed to ChoiceSetup.
            bool isEnabled = hasEnoughActionPoints && meetsHeroRequirement && isAvailable;
            textLine.color = isEnabled ? Color.white : Color.gray;
        
            // Показываем предупреждения
            if (cardChoice.isOneTimeChoice && !isAvailable)
            {
                textLine.text = cardChoice.ChoiceLine + " (Уже использовано)";
            }
        }
    }
    
    private void UpdateSkillCheckBadge()
    {
        if (skillCheckBadge != null)
        {
            // The badge shows the skill's icon and the difficulty that the dice total must reach.
            bool hasSkillCheck = cardChoice.HasSkillCheck;
            skillCheckBadge.SetActive(hasSkillCheck);
            
            if (hasSkillCheck)
            {
                skillIcon.sprite = GetSkillIcon(cardChoice.SkillType);
                difficultyText.text = cardChoice.Difficulty.ToString();
                
                // Меняем цвет в зависимости от сложности
                Color difficultyColor = GetDifficultyColor(cardChoice.Difficulty);
                difficultyText.color = difficultyColor;
            }
        }
    }
    
    private void UpdateHeroRequirementBadge()
    {
        if (heroRequirementBadge != null)
        {
            // Badge visibility uses the same requiredHero test as the button; the icon is left
            // unchanged when the hero has none.
            bool hasHeroRequirement = cardChoice.requiredHero != null;
            heroRequirementBadge.SetActive(hasHeroRequirement);
            
            if (hasHeroRequirement)
            {
                // Устанавливаем иконку героя если есть
                if (heroIcon != null && cardChoice.requiredHero.Icon != null)
                {
                    heroIcon.sprite = cardChoice.requiredHero.Icon;
                }
                
                // Устанавливаем имя героя
                if (heroNameText != null)
                {
                    heroNameText.text = cardChoice.requiredHero.Name;
                }
            }
        }
    }
    
    private void UpdateOneTimeChoiceBadge()
    {
        if (oneTimeChoiceBadge != null)
        {
            // The badge stays visible only while a tracked one-time choice is still unused. Once
            // the choice is made the badge is hidden and its icon grayed.
            bool isAvailable = cardChoice.isOneTimeChoice && 
                              !string.IsNullOrEmpty(cardChoice.choiceId) && 
                              !ChoiceStateManager.Instance.IsChoiceMade(cardChoice.choiceId);
            
            oneTimeChoiceBadge.SetActive(isAvailable);
            
            // Можно также изменять иконку или цвет если выбор уже использован
            if (cardChoice.isOneTimeChoice && ChoiceStateManager.Instance.IsChoiceMade(cardChoice.choiceId))
            {
                if (oneTimeChoiceIcon != null)
                {
                    oneTimeChoiceIcon.color = Color.gray;
                }
            }
        }
    }
    
    private Sprite GetSkillIcon(SkillType skillType)
    {
        // Unknown skill types fall back to the strength icon.
        return skillType switch
        {
            SkillType.Strength => strengthIcon,
            SkillType.Agility => agilityIcon,
            SkillType.Intelligence => intelligenceIcon,
            SkillType.Willpower => willpowerIcon,
            SkillType.Eloquence => eloquenceIcon,
            _ => strengthIcon
        };
    }
    
    /// <summary>
    /// Each band includes its upper bound: 10 is green, 11 to 15 yellow, 16 to 20 orange, 21 and up
    /// red.
    /// </summary>
    private Color GetDifficultyColor(int difficulty)
    {
        // Можно настроить цвета по своему желанию
        if (difficulty <= 10) return Color.green;      // Легко
        if (difficulty <= 15) return Color.yellow;     // Средне
        if (difficulty <= 20) return new Color(1f, 0.5f, 0f); // Сложно (оранжевый)
        return Color.red;                              // Очень сложно
    }

    public void Execute()
    {
        // The checks repeat the availability rules because state can change after the button was
        // drawn. A failed check returns without setting isTriggered, so a later click can try
        // again.
        if (!isTriggered)
        {
            // Проверка к условию для кнопки выбора: Очки действий
            if (cardChoice.RequiredMovementPoints > 0)
            {
                graphtest.Player player = GameManager.Instance.player;
                if (player == null || player.currentMovementPoints < cardChoice.RequiredMovementPoints)
                {
                    Debug.LogWarning("Недостаточно очков действий для этого выбора!");
                    return; // Не выполняем выбор
                }
            }
            // ПРОВЕРКА: Требуемый ГЕРОЙ
            if (cardChoice.requiredHero != null)
            {
                HeroData currentHero = GameManager.Instance.player?.heroData;
                if (currentHero == null || currentHero != cardChoice.requiredHero)
                {
                    Debug.LogWarning($"Этот выбор доступен только для героя: {cardChoice.requiredHero.Name}");
                    return;
                }
            }
            
            // ПРОВЕРКА: Одноразовый выбор
            if (cardChoice.isOneTimeChoice && !string.IsNullOrEmpty(cardChoice.choiceId))
            {
                if (ChoiceStateManager.Instance.IsChoiceMade(cardChoice.choiceId))
                {
                    Debug.LogWarning($"Этот одноразовый выбор уже был использован: {cardChoice.choiceId}");
                    return;
                }
            }
            
            // Set before the routine starts, so clicks during its waits are ignored.
            isTriggered = true;
            
            // Блокируем все кнопки выбора
            BlockAllChoiceButtons();
            
            GameMenuManager.Instance.ButtonClick();
            StartCoroutine(ProcessChoiceRoutine());
        }
    }
    
    private void BlockAllChoiceButtons()
    {
        // Disables every Button under parentObject, this one included, so no other choice on the
        // same card can start.
        Button[] allButtons = parentObject.GetComponentsInChildren<Button>();
        foreach (Button btn in allButtons)
        {
            btn.interactable = false;
        }
    }

    private IEnumerator ProcessChoiceRoutine()
    {
        // 1. ОТМЕЧАЕМ ОДНОРАЗОВЫЙ ВЫБОР (если это одноразовый)
        if (cardChoice.isOneTimeChoice && !string.IsNullOrEmpty(cardChoice.choiceId))
        {
            // Marked first, before any wait, so the choice counts as made as soon as the routine
            // begins.
            ChoiceStateManager.Instance.MarkChoiceAsMade(cardChoice.choiceId);
            Debug.Log($"Одноразовый выбор отмечен как использованный: {cardChoice.choiceId}");
        }
        
        // 2. СПИСЫВАЕМ ОЧКИ ДЕЙСТВИЙ (если требуется)
        if (cardChoice.RequiredMovementPoints > 0)
        {
            // The negated cost subtracts points. Waiting until ActionSystem is idle makes each
            // action finish before the next one starts.
            var subtractActionPoints = new ChangeMovementPointsGA(-cardChoice.RequiredMovementPoints);
            ActionSystem.Instance.Perform(subtractActionPoints);
            yield return new WaitUntil(() => !ActionSystem.Instance.IsPerforming);
        }

        // 3. ВЫПОЛНЯЕМ НЕМЕДЛЕННЫЕ ДЕЙСТВИЯ (если есть)
        foreach (var action in cardChoice.ImmediateActions)
        {
            // Null entries are skipped; each remaining entry builds its GameAction, which is run
            // and awaited in list order.
            if (action != null)
            {
                GameAction gameAction = action.GetGameAction();
                ActionSystem.Instance.Perform(gameAction);
                yield return new WaitUntil(() => !ActionSystem.Instance.IsPerforming);
            }
        }
        
        // 4. ВЫПОЛНЯЕМ ПРОВЕРКУ НАВЫКА (если есть)
        if (cardChoice.HasSkillCheck)
        {
            // A skill check takes the place of the next-card or end step, so with a check neither
            // NextCardData nor EndOfEvent is used here.
            yield return StartCoroutine(ProcessSkillCheck());
        }
        else
        {
            // Обычный выбор без проверки - стандартный flow
            if (cardChoice.NextCardData != null)
            {
                // NextCardData takes priority over EndOfEvent. These final actions start without
                // waiting before the choice is hidden.
                var drawNextEvent = new DrawEventCardsGA(cardChoice.NextCardData);
                ActionSystem.Instance.Perform(drawNextEvent);
            }
            else if (cardChoice.EndOfEvent)
            {
                var endEvent = new DiscardAllEventCardsGA();
                ActionSystem.Instance.Perform(endEvent);
            }
        }
        
        // 5. СКРЫВАЕМ ВЫБОР И КАРТУ
        parentObject.SetActive(false);
        panelObject.SetActive(false);
        // Hides the choices and dims the card sprite; this also runs when the skill check timed
        // out.
        parentCardSprite.color = parentCardSpriteColorAfterChoice;
    }
    
    private IEnumerator ProcessSkillCheck()
    {
        // Получаем героя игрока
        HeroData playerHero = GameManager.Instance.player.heroData;
        
        // Определяем количество кубиков по значению навыка
        int skillValue = GetSkillValue(playerHero, cardChoice.SkillType);
        // The dice count equals the hero's skill value, with a minimum of 1: skill 3 rolls 3 dice,
        // and skill 0 or an unknown skill type rolls 1.
        int diceCount = Mathf.Max(1, skillValue); // Минимум 1 кубик
        
        Debug.Log($"Проверка {cardChoice.SkillType}: бросается {diceCount} кубиков");
        
        // Бросаем кубики
        bool rollCompleted = false;
        int totalRoll = 0;
        
        // The callback sets totalRoll and rollCompleted, and the coroutine polls these flags
        // instead of blocking.
        DiceManager.Instance.RollMultipleDice(diceCount, (diceList) =>
        {
            totalRoll = DiceManager.Instance.CalculateTotal(diceList);
            rollCompleted = true;
            Debug.Log($"Результат броска: {totalRoll} (сложность: {cardChoice.Difficulty})");
        });
        
        // Ждем завершения броска
        yield return new WaitForSeconds(0.5f);
        
        // Ждем пока бросок завершится
        float timeout = 15f;
        // After the first 0.5s it polls every 0.1s for up to 15s; on timeout neither success nor
        // failure actions run.
        float startTime = Time.time;
        
        while (!rollCompleted && Time.time - startTime < timeout)
        {
            yield return new WaitForSeconds(0.1f);
        }
        
        if (!rollCompleted)
        {
            Debug.LogError("Dice roll timeout in skill check!");
        }
        else
        {
            // Определяем успех или неудачу
            bool success = totalRoll >= cardChoice.Difficulty;
            // Success needs the total to reach the difficulty: a total of 12 against difficulty 12
            // succeeds, and 11 fails.
            Debug.Log($"Проверка {cardChoice.SkillType}: сумма {totalRoll} >= сложность {cardChoice.Difficulty} = {success}");
            
            // Показываем результат
            DiceManager.Instance.ShowRollResult(success, totalRoll);
            // Leaves the result on screen for 2s before its actions run.
            yield return new WaitForSeconds(2f);
            
            // ВЫПОЛНЯЕМ СООТВЕТСТВУЮЩИЕ ДЕЙСТВИЯ
            var actionsToExecute = success ? cardChoice.SuccessActions : cardChoice.FailureActions;
            
            // Uses the same null skip and one-at-a-time waiting as the immediate actions.
            foreach (var action in actionsToExecute)
            {
                if (action != null)
                {
                    GameAction gameAction = action.GetGameAction();
                    ActionSystem.Instance.Perform(gameAction);
                    yield return new WaitUntil(() => !ActionSystem.Instance.IsPerforming);
                }
            }
        }
    }
    
    /// <summary>
    /// Static, so other code can read a hero's skill without an instance; unknown skill types give
    /// 0.
    /// </summary>
    public static int GetSkillValue(HeroData heroData, SkillType skillType)
    {
        return skillType switch
        {
            SkillType.Strength => heroData.Strength,
            SkillType.Agility => heroData.Agility,
            SkillType.Intelligence => heroData.Intelligence,
            SkillType.Willpower => heroData.Willpower,
            SkillType.Eloquence => heroData.Eloquence,
            _ => 0
        };
    }

    /// <summary>
    /// Refreshes only the parts that depend on changing state (movement points and one-time use);
    /// the skill and hero badges stay as ChoiceSetup set them.
    /// </summary>
    public void RefreshButtonState()
    {
        UpdateButtonAvailability();
        UpdateOneTimeChoiceBadge();
    }
}
