/*
 * Shows one enemy on the board and decides what it does each turn. Setup copies health, art,
 * collider shape and name from EnemyData. PlanNextAction reads the action set at
 * currentActionIndex, fills plannedActions and writes their descriptions to the intent text, and
 * AdvanceActionIndex moves on to the next set. Planning runs at most once until ResetPlanningFlag
 * clears hasPlannedThisTurn, and every public method returns early once OnDestroy has marked the
 * view destroyed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class EnemyView : CombatantView
{
    [SerializeField] private TMPro.TMP_Text intentText;
    [SerializeField] private TMPro.TMP_Text nameText;
    [SerializeField] private BoxCollider boxCollider;
    /// <summary>
    /// Index into enemyData.ActionSequence; it wraps back to 0 after the last set, so the sequence
    /// repeats.
    /// </summary>
    private int currentActionIndex = 0;
    private EnemyData enemyData;
    private List<EnemyAction> plannedActions;
    private bool hasPlannedThisTurn = false;

    public void Setup(EnemyData data)
    {
        if (this.isDestroyed) return;
        enemyData = data;
        // Configure all values in one call
        SetupBase(data.Health, data.Health, data.Image, data.Hurt);
        // Keeps the current x and moves the intent text to the height given by the data; the
        // Vector2 converts to a Vector3 with z set to 0.
        intentText.rectTransform.position = new Vector2(intentText.rectTransform.position.x, data.AttackTextHeight);
        boxCollider.size = data.BoxColliderSize;
        boxCollider.center = data.BoxColliderCenter;
        nameText.text = data.localizedEnemyName.GetLocalizedString();
        UpdateIntentDisplay();
    }

    public void PlanNextAction()
    {
        if (this.isDestroyed) return;
        // Repeated calls in the same turn keep the first plan, so a random pick is not redrawn.
        if (hasPlannedThisTurn) return;

        hasPlannedThisTurn = true;

        EnemyActionSet currentSet = GetNextActionSet();
        if (currentSet == null || currentSet.actions.Count == 0)
        {
            plannedActions = null;
            UpdateIntentDisplay();
            return;
        }

        plannedActions = new List<EnemyAction>();

        if (currentSet.selectionType == ActionSelectionType.RandomSingle)
        {
            // Random.Range with int bounds excludes the upper one, so with three actions the index
            // is 0, 1 or 2.
            EnemyAction randomAction = currentSet.actions[UnityEngine.Random.Range(0, currentSet.actions.Count)];
            plannedActions.Add(randomAction);
        }
        else
        {
            // Any other selection type plans every action of the set, copied into a new list.
            plannedActions = new List<EnemyAction>(currentSet.actions);
        }

        UpdateIntentDisplay();
    }

    public List<EnemyAction> GetPlannedActions()
    {
        if (this.isDestroyed) return null;
        return plannedActions;
    }

    public EnemyActionSet GetNextActionSet()
    {
        if (this.isDestroyed) return null;
        if (enemyData.ActionSequence == null || enemyData.ActionSequence.Count == 0) return null;

        return enemyData.ActionSequence[currentActionIndex];
    }
    public void ResetPlanningFlag()
    {
        if (this.isDestroyed) return;
        hasPlannedThisTurn = false;
    }
    
    public void AdvanceActionIndex()
    {
        if (this.isDestroyed) return;
        if (enemyData.ActionSequence == null || enemyData.ActionSequence.Count == 0) return;

        // With three sets the index goes 0, 1, 2, then back to 0.
        currentActionIndex = (currentActionIndex + 1) % enemyData.ActionSequence.Count;
    }

    private void UpdateIntentDisplay()
    {
        if (this.isDestroyed) return;
        if (intentText == null) return;

        if (plannedActions != null && plannedActions.Count > 0)
        {
            List<string> actionDescriptions = new List<string>();

            foreach (EnemyAction action in plannedActions)
            {
                actionDescriptions.Add(action.GetActionDescription());
            }

            intentText.text = string.Join(", ", actionDescriptions);
        }
        else
        {
            intentText.text = "???";
        }
    }

    void OnDestroy()
    {
        this.isDestroyed = true;
    }


}
