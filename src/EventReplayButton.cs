/*
 * Offers a button that re-triggers a cell's CellEvent for a movement-point cost. SetupForCell
 * stores the cell and cost and reveals the button. While the button is visible, Update re-checks
 * every frame whether it can be pressed. A click checks the turn and the points, spends the
 * points, fires the event and hides the button. Visibility is switched through the CanvasGroup
 * rather than SetActive, so the component keeps running while hidden.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using graphtest;

public class EventReplayButton : MonoBehaviour
{
    [SerializeField] private Button button;
    [SerializeField] private TextMeshProUGUI costText;
    [SerializeField] private CanvasGroup canvasGroup;

    private Cell targetCell;
    /// <summary>
    /// Default cost, replaced by every SetupForCell call.
    /// </summary>
    private int replayCost = 1;
    private bool isVisible = false;

    void Start()
    {
        button.onClick.AddListener(OnReplayButtonClick);
        // The button starts hidden and invisible until SetupForCell is called.
        HideButton();
    }

    void Update()
    {
        // Skips the check while hidden, so a hidden button's state is left as HideButton set it.
        if (!isVisible || targetCell == null) return;
        
        UpdateButtonInteractability();
    }

    
    public void SetupForCell(Cell cell, int cost)
    {
        targetCell = cell;
        replayCost = cost;
        costText.text = $"{replayCost}";
        ShowButton();
    }

    
    public void HideButton()
    {
        isVisible = false;
        canvasGroup.alpha = 0f;
        canvasGroup.interactable = false;
        canvasGroup.blocksRaycasts = false;
    }

    
    private void ShowButton()
    {
        isVisible = true;
        canvasGroup.alpha = 1f;
        canvasGroup.interactable = true;
        canvasGroup.blocksRaycasts = true;
        UpdateButtonInteractability();
    }

    private void UpdateButtonInteractability()
    {
        if (targetCell == null || GameManager.Instance?.player == null)
        {
            button.interactable = false;
            return;
        }

        
        bool hasEnoughPoints = GameManager.Instance.player.currentMovementPoints >= replayCost;
        bool eventActive = EventStateManager.Instance?.IsEventActive ?? false;

        // With a cost of 2 and 1 point, the button is disabled and the cost text turns red. With 3
        // points but an event active, it is disabled while the text stays white.
        button.interactable = hasEnoughPoints && !eventActive;

        // Изменяем цвет текста в зависимости от доступности
        costText.color = hasEnoughPoints ? Color.white : Color.red;
    }

    private void OnReplayButtonClick()
    {
        if (targetCell == null || GameManager.Instance?.player == null) return;
        // Clicks outside the player's turn are ignored and cost nothing.
        if (!PhaseManager.Instance.isPlayerTurn) return;

        Player player = GameManager.Instance.player;

        // Проверяем, хватает ли очков действий
        if (player.currentMovementPoints < replayCost)
        {
            Debug.Log($"Недостаточно очков действий для повторного запуска. Нужно: {replayCost}, есть: {player.currentMovementPoints}");
            return;
        }

        // Списываем очки действий
        player.ConsumeMovementPoints(replayCost);
        // Points are spent before the CellEvent lookup, so a cell without a CellEvent still takes
        // the cost and hides the button.
        GameMenuManager.Instance.ButtonClick();
        

        // Принудительно перезапускаем событие
        CellEvent cellEvent = targetCell.GetComponent<CellEvent>();
        if (cellEvent != null)
        {
            cellEvent.TriggerEvent(); // Принудительный запуск
            Debug.Log($"Повторный запуск события. Списано очков действий: {replayCost}");
        }

        // Each replay hides the button; offering another replay needs a new SetupForCell call.
        HideButton();
    }
}
