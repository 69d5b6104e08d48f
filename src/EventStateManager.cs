/*
 * Tracks whether a game event is running and switches the scene between event mode and normal
 * play. StartEvent sets the flag, enables the camera collider object, blocks player movement
 * through both the PlayerMovement component and the Player, and hides the game UI and the end-turn
 * button. EndEvent undoes each of these and refreshes the current cell's buttons. StartEvent will
 * not run twice in a row, while EndEvent runs whatever the flag says, and ForceResetEventState
 * calls it only when an event is active. IsInMenus is a separate flag that other code, such as the
 * game menu, sets directly.
 */
using graphtest;
using UnityEngine;
using UnityEngine.UIElements;

// Добавьте этот менеджер в сцену Game
public class EventStateManager : Singleton<EventStateManager>
{
    [SerializeField] private GameObject CamCollider;
    public bool IsEventActive { get; private set; } = false;
    public bool IsInMenus { get; set; } = false;

    public void StartEvent(DrawEventCardsGA currentEvent = null)
    {
        if (currentEvent != null)
        {
            Debug.Log(currentEvent.ECData.CardNameLocalized.GetLocalizedString() + " Start");
        }

        // A second start while an event is active only logs the caller and returns, so the
        // blocking and UI steps are never applied twice.
        if (IsEventActive)
        {
            Debug.LogWarning($"EventStateManager.StartEvent() вызван, но событие уже активно! Вызывающий: {GetCallerInfo()}");
            return;
        }

        IsEventActive = true;
        CamCollider.SetActive(true);

        Debug.Log($"EventStateManager: Событие НАЧАТО в {Time.time}");

        PlayerMovement playerMovement = GameManager.Instance.player?.GetComponent<PlayerMovement>();
        if (playerMovement != null)
        {
            playerMovement.SetMovementBlocked(true);
            // Besides setting the block, this halts any movement already in progress at once.
            playerMovement.StopMovementImmediately();
        }
        Player player = GameManager.Instance.player;
        if (player != null)
        {
            player.BlockMovement();
        }
        UIManager.Instance.HideGameUI();
        UIManager.Instance.SetEndTurnButtonInteractable(false);
    }

    [ContextMenu("EndEvent")]
    public void EndEvent()
    {
        // Not guarded by IsEventActive, so calling it with no event active still unblocks movement
        // and shows the UI.
        Debug.Log($"EventStateManager: Завершение события в {Time.time}, было активно: {IsEventActive}");

        if (SoundSystem.Instance)
        {
            SoundSystem.Instance.StopNarrator();
        }
        IsEventActive = false;
        CamCollider.SetActive(false);

        Player player = GameManager.Instance.player;
        if (player != null)
        {
            player.UnblockMovement();
        }

        PlayerMovement playerMovement = GameManager.Instance.player?.GetComponent<PlayerMovement>();
        if (playerMovement != null)
        {
            playerMovement.SetMovementBlocked(false);
        }
        UIManager.Instance.ShowGameUI();
        UIManager.Instance.SetEndTurnButtonInteractable(true);
        var currentCell = GameManager.Instance.player.currentCell;
        if (currentCell != null)
        {
            // выпиливаем кнопки выхода из события из вьюхи
            currentCell.UpdateReplayButton();
        }

        Debug.Log("EventStateManager: Событие ЗАВЕРШЕНО");
    }

    public void ForceResetEventState()
    {
        if (IsEventActive)
        {
            Debug.LogWarning("EventStateManager: Принудительный сброс IsEventActive!");
            EndEvent();
        }
        else
        {
            Debug.Log("EventStateManager: Состояние уже сброшено");
        }
    }

    private string GetCallerInfo()
    {
        // Skips this method's own frame and then takes the next one, so the reported location is
        // the code that called StartEvent.
        var frame = new System.Diagnostics.StackTrace(1, true).GetFrame(1);
        return $"{frame.GetFileName()}:{frame.GetFileLineNumber()} в {frame.GetMethod().Name}";
    }
}
