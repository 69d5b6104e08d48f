/*
 * Ends the player's turn by performing an EnemyTurnGA through ActionSystem, triggered either by a
 * UI click or by the input manager's skip-turn event. It does this only during battle, and only
 * when no menu is open and no event is active.
 */
using UnityEngine;
using UnityEngine.UI;

public class EndTurnButtonUI : MonoBehaviour
{
    public InputManager inputManager;

    /// <summary>
    /// Subscribing here and unsubscribing in OnDisable means a disabled button also stops reacting
    /// to the key. With no inputManager assigned, only direct clicks reach OnClick.
    /// </summary>
    private void OnEnable()
    {
        if (inputManager != null)
        {
            inputManager.OnSkipTurnPressed += OnClick;
        }
    }

    private void OnDisable()
    {
        if (inputManager != null)
        {
            inputManager.OnSkipTurnPressed -= OnClick;
        }
    }

    public void OnClick()
    {
        // Outside battle the call does nothing and logs nothing.
        if (MatchSetupSystem.Instance != null && MatchSetupSystem.Instance.isBattle)
        {
            if (!EventStateManager.Instance.IsInMenus && !EventStateManager.Instance.IsEventActive)
            {
                EnemyTurnGA enemyTurnGA = new EnemyTurnGA();
                ActionSystem.Instance.Perform(enemyTurnGA);
                Debug.Log("EnemyTurnGA выполнен из EndTurnButtonUI");
                return;
            }

            // Reached only in battle while a menu or an event blocks the turn end.
            Debug.Log($"EndTurnButtonUI заблокирован: IsInMenus={EventStateManager.Instance.IsInMenus}, IsEventActive={EventStateManager.Instance.IsEventActive}");
        }
    }
}
