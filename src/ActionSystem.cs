using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Performs game actions one at a time. For each action it runs, in order: the PRE subscribers,
/// the PreReactions, the action's performer, the PerformReactions, the POST subscribers and the
/// PostReactions. Every reaction is itself performed the same way, depth first, before the next
/// one starts.
/// Rules taken from the callers:
/// - Perform while another action is running is ignored; callers wait for IsPerforming to turn
///   false before they perform the next action.
/// - AddReaction during an action adds to the list of the step now running (a performer's
///   reactions go to PerformReactions, a PRE subscriber's to PreReactions, a POST subscriber's to
///   PostReactions), so it runs before the action ends. Outside a running action (a free
///   coroutine after a wait) it performs the action at once. A null action adds nothing, since an
///   effect may build no action.
/// - A second AttachPerformer for the same action type replaces the first: the system enabled
///   last performs it, and DetachPerformer leaves that type with no performer.
/// - An action with no performer still runs its subscribers and reactions.
/// Performers and subscribers are static, so systems may attach them in OnEnable before this
/// object wakes; ClearAllSubscriptions drops them all.
/// </summary>
public class ActionSystem : Singleton<ActionSystem>
{
    private static readonly Dictionary<Type, Func<GameAction, IEnumerator>> performers = new();
    private static readonly Dictionary<Type, List<(Delegate reaction, Action<GameAction> invoke)>> preSubs = new();
    private static readonly Dictionary<Type, List<(Delegate reaction, Action<GameAction> invoke)>> postSubs = new();

    /// <summary>
    /// The reaction list of the step now running; null when nothing is performed.
    /// </summary>
    private List<GameAction> reactions = null;

    public bool IsPerforming { get; private set; } = false;

    public void Perform(GameAction action, Action onPerformFinished = null)
    {
        if (IsPerforming) return;

        IsPerforming = true;
        StartCoroutine(Flow(action, () =>
        {
            IsPerforming = false;
            onPerformFinished?.Invoke();
        }));
    }

    public void AddReaction(GameAction gameAction)
    {
        if (gameAction == null) return;

        if (IsPerforming)
        {
            reactions.Add(gameAction);
        }
        else
        {
            Perform(gameAction);
        }
    }

    private IEnumerator Flow(GameAction action, Action onFlowFinished = null)
    {
        // The caller's list is restored at the end, so reactions added after this nested action
        // go back to the step that was running before it.
        List<GameAction> outerReactions = reactions;

        reactions = action.PreReactions;
        PerformSubscribers(action, preSubs);
        yield return PerformReactions();

        reactions = action.PerformReactions;
        yield return PerformPerformer(action);
        yield return PerformReactions();

        reactions = action.PostReactions;
        PerformSubscribers(action, postSubs);
        yield return PerformReactions();

        reactions = outerReactions;
        onFlowFinished?.Invoke();
    }

    private IEnumerator PerformPerformer(GameAction action)
    {
        if (performers.TryGetValue(action.GetType(), out Func<GameAction, IEnumerator> performer))
        {
            yield return performer(action);
        }
    }

    /// <summary>
    /// Walks the list by index, so reactions added while it runs are performed too.
    /// </summary>
    private IEnumerator PerformReactions()
    {
        List<GameAction> list = reactions;
        for (int i = 0; i < list.Count; i++)
        {
            yield return Flow(list[i]);
        }
    }

    private void PerformSubscribers(GameAction action, Dictionary<Type, List<(Delegate reaction, Action<GameAction> invoke)>> subs)
    {
        if (subs.TryGetValue(action.GetType(), out var list))
        {
            // A copy, so a subscriber may subscribe or unsubscribe while they are called.
            foreach (var sub in list.ToArray())
            {
                sub.invoke(action);
            }
        }
    }

    public static void AttachPerformer<T>(Func<T, IEnumerator> performer) where T : GameAction
    {
        performers[typeof(T)] = action => performer((T)action);
    }

    public static void DetachPerformer<T>() where T : GameAction
    {
        performers.Remove(typeof(T));
    }

    public static void SubscribeReaction<T>(Action<T> reaction, ReactionTiming timing) where T : GameAction
    {
        var subs = timing == ReactionTiming.PRE ? preSubs : postSubs;
        if (!subs.ContainsKey(typeof(T)))
        {
            subs.Add(typeof(T), new());
        }
        subs[typeof(T)].Add((reaction, action => reaction((T)action)));
    }

    /// <summary>
    /// Removes one subscription of this reaction, as -= does for an event.
    /// </summary>
    public static void UnsubscribeReaction<T>(Action<T> reaction, ReactionTiming timing) where T : GameAction
    {
        var subs = timing == ReactionTiming.PRE ? preSubs : postSubs;
        if (subs.TryGetValue(typeof(T), out var list))
        {
            int index = list.FindIndex(sub => sub.reaction.Equals(reaction));
            if (index >= 0)
            {
                list.RemoveAt(index);
            }
        }
    }

    /// <summary>
    /// Drops every performer and subscriber, e.g. those a previous scene's systems left behind.
    /// </summary>
    public static void ClearAllSubscriptions()
    {
        performers.Clear();
        preSubs.Clear();
        postSubs.Clear();
    }
}
