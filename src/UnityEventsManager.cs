/*
 * Maps string IDs to UnityEvents set in the inspector or added at runtime, and runs them as
 * coroutines. Awake builds a lookup dictionary from the serialized entry list. ExecuteEvent looks
 * up an ID, applies its optional delay, and then either invokes the event at once or runs it
 * through a tracked inner coroutine that can be stopped by ID. AddEvent and RemoveEvent change the
 * list and the dictionary together, and removing an event stops its tracked run.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using System.Collections;
using System;

/// <summary>
/// One inspector row. An event is reachable only if its ID is non-empty and the first use of that
/// ID; a delay of 0 or less skips the wait.
/// </summary>
[System.Serializable]
public class UnityEventEntry
{
    [Tooltip("Уникальный идентификатор события")]
    public string ID;

    [Tooltip("События, которые будут выполнены при вызове этого ID")]
    public UnityEvent OnEventTriggered;

    [Tooltip("Задержка перед выполнением (секунды)")]
    public float DelayBeforeExecute = 0f;

    [Tooltip("Ожидать завершения всех действий события")]
    public bool WaitForCompletion = false;
}

public class UnityEventsManager : Singleton<UnityEventsManager>
{
    [Header("Настройка событий")]
    [SerializeField] private List<UnityEventEntry> eventEntries = new List<UnityEventEntry>();

    /// <summary>
    /// Built from eventEntries. For a repeated ID the first entry wins, and empty IDs are left out.
    /// </summary>
    private Dictionary<string, UnityEventEntry> eventDictionary = new Dictionary<string, UnityEventEntry>();
    /// <summary>
    /// Inner coroutines of WaitForCompletion runs, at most one per ID.
    /// </summary>
    private Dictionary<string, Coroutine> activeCoroutines = new Dictionary<string, Coroutine>();

    [Header("Отладка")]
    [SerializeField] private bool logEvents = true;

    private void Awake()
    {
        // Runs the Singleton setup first, then builds the lookup from the serialized entries.
        base.Awake();
        InitializeEventDictionary();
    }

    private void InitializeEventDictionary()
    {
        Debug.Log("InitializeEventDictionary");
        eventDictionary.Clear();

        foreach (var entry in eventEntries)
        {
            // Entries with a null or empty ID are skipped. For a repeated ID the first entry is
            // kept, and later ones only produce a warning.
            if (!string.IsNullOrEmpty(entry.ID))
            {
                if (!eventDictionary.ContainsKey(entry.ID))
                {
                    eventDictionary[entry.ID] = entry;
                }
                else
                {
                    Debug.LogWarning("Дублирующийся ID события: " + entry.ID);
                }
            }
        }
    }

    /// <summary>
    /// Вызывает UnityEvent по его ID
    /// </summary>
    public IEnumerator ExecuteEvent(string eventID)
    {
        // This is an iterator, so it does nothing unless it is started with StartCoroutine or
        // yielded by another coroutine. An empty ID yields one frame and stops.
        if (string.IsNullOrEmpty(eventID))
        {
            Debug.LogWarning("Попытка выполнить событие с пустым ID");
            yield return null;
            yield break;
        }

        if (eventDictionary.TryGetValue(eventID, out UnityEventEntry entry))
        {
            if (logEvents)
                Debug.Log($"Выполнение UnityEvent с ID: {eventID}");

            // Задержка перед выполнением
            if (entry.DelayBeforeExecute > 0)
            {
                if (logEvents)
                    Debug.Log($"Задержка {entry.DelayBeforeExecute} сек. перед выполнением {eventID}");
                // WaitForSeconds uses scaled time, so a time scale of 0 holds the event
                // indefinitely.
                yield return new WaitForSeconds(entry.DelayBeforeExecute);
            }

            // Если нужно ждать завершения всех действий
            if (entry.WaitForCompletion)
            {
                // Запускаем событие и ждем, пока все его действия не выполнятся
                var coroutine = StartCoroutine(ExecuteEventWithWait(entry.OnEventTriggered, eventID));

                // Сохраняем корутину для возможной остановки
                if (activeCoroutines.ContainsKey(eventID))
                {
                    StopCoroutine(activeCoroutines[eventID]);
                }
                activeCoroutines[eventID] = coroutine;

                // The outer coroutine resumes only after the inner one finishes.
                yield return coroutine;

                // If another run has replaced this ID in the meantime, its entry stays.
                if (activeCoroutines.TryGetValue(eventID, out var active) && active == coroutine)
                    activeCoroutines.Remove(eventID);
            }
            else
            {
                // Просто запускаем событие
                entry.OnEventTriggered.Invoke();

                if (logEvents)
                    Debug.Log($"Событие {eventID} выполнено (без ожидания)");

                // Listeners run synchronously inside Invoke; the coroutine still yields one frame
                // before it ends.
                yield return null;
            }
        }
        else
        {
            // An unknown ID only logs a warning and yields one frame.
            Debug.LogWarning($"UnityEvent с ID '{eventID}' не найден!");
            yield return null;
        }
    }

    /// <summary>
    /// Выполняет UnityEvent и ждет завершения всех его действий
    /// </summary>
    private IEnumerator ExecuteEventWithWait(UnityEvent unityEvent, string eventID)
    {
        // Получаем количество подписчиков
        int persistentCount = unityEvent.GetPersistentEventCount();

        // GetPersistentEventCount counts only listeners assigned in the inspector, not those added
        // with AddListener; it is used just for the log.
        if (logEvents)
            Debug.Log($"Запуск события {eventID} с ожиданием ({persistentCount} слушателей)");

        // Выполняем событие
        unityEvent.Invoke();

        // Ждем один кадр, чтобы все синхронно вызванные действия начали выполняться
        yield return null;

        // Finishing means one frame has passed after the listeners returned; work they started
        // elsewhere is not waited on.
        if (logEvents)
            Debug.Log($"Событие {eventID} завершено");
    }

    /// <summary>
    /// Остановить выполнение события
    /// </summary>
    public void StopEvent(string eventID)
    {
        // Only WaitForCompletion runs are tracked, so stopping an immediate event or an unknown ID
        // does nothing.
        if (activeCoroutines.TryGetValue(eventID, out Coroutine coroutine))
        {
            StopCoroutine(coroutine);
            activeCoroutines.Remove(eventID);
            if (logEvents)
                Debug.Log($"Событие {eventID} остановлено");
        }
    }

    /// <summary>
    /// Остановить все выполняемые события
    /// </summary>
    public void StopAllEvents()
    {
        // Every tracked run is stopped first, and the map is cleared after the loop because it
        // cannot change while it is being iterated.
        foreach (var coroutine in activeCoroutines.Values)
        {
            StopCoroutine(coroutine);
        }
        activeCoroutines.Clear();
        if (logEvents)
            Debug.Log("Все события остановлены");
    }

    /// <summary>
    /// Добавить событие в менеджер
    /// </summary>
    public void AddEvent(string id, UnityEvent unityEvent, float delay = 0f, bool waitForCompletion = false)
    {
        // A duplicate ID is rejected with a warning, and a null ID makes ContainsKey throw. A new
        // entry goes into both the list and the dictionary so that lookups and GetAllEventIDs
        // agree.
        if (!eventDictionary.ContainsKey(id))
        {
            var newEntry = new UnityEventEntry
            {
                ID = id,
                OnEventTriggered = unityEvent,
                DelayBeforeExecute = delay,
                WaitForCompletion = waitForCompletion
            };

            eventEntries.Add(newEntry);
            eventDictionary[id] = newEntry;

            if (logEvents)
                Debug.Log($"Добавлено новое событие с ID: {id}");
        }
        else
        {
            Debug.LogWarning($"Событие с ID '{id}' уже существует!");
        }
    }

    /// <summary>
    /// Удалить событие по ID
    /// </summary>
    public void RemoveEvent(string id)
    {
        // Removes the entry from both collections and stops any tracked run; an unknown ID is
        // silently ignored.
        if (eventDictionary.ContainsKey(id))
        {
            var entryToRemove = eventDictionary[id];
            eventEntries.Remove(entryToRemove);
            eventDictionary.Remove(id);

            // Останавливаем корутину, если есть
            StopEvent(id);

            if (logEvents)
                Debug.Log($"Событие {id} удалено");
        }
    }

    /// <summary>
    /// Проверить, существует ли событие
    /// </summary>
    public bool HasEvent(string id)
    {
        // Checks the lookup rather than the list, so an entry with an empty ID is never reported
        // as present.
        return eventDictionary.ContainsKey(id);
    }

    /// <summary>
    /// Получить все ID событий
    /// </summary>
    public List<string> GetAllEventIDs()
    {
        List<string> ids = new List<string>();
        // Reads the serialized list, so the result can include empty IDs and repeated IDs that the
        // lookup skipped.
        foreach (var entry in eventEntries)
        {
            ids.Add(entry.ID);
        }
        return ids;
    }
}
