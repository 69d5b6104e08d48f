/*
 * Keeps a per-key integer tally of player decisions in a singleton dictionary. AddMarker is the
 * only path that runs the trigger checks; LoadMarkers and ResetMarkers replace or empty the tally
 * without running them. GetMarkersForSave and LoadMarkers convert the tally to and from
 * DecisionMarkerSaveData pairs.
 */
using System.Collections.Generic;
using UnityEngine;

public class DecisionManager : Singleton<DecisionManager>
{
    private Dictionary<string, int> decisionMarkers = new Dictionary<string, int>();
    
    protected override void Awake()
    {
        base.Awake();
    }

    
    /// <summary>
    /// Adds value to an existing count or starts the key at value. A negative value subtracts, so
    /// adding 2 and then -2 leaves the key stored at 0.
    /// </summary>
    public void AddMarker(string key, int value = 1)
    {
        if (decisionMarkers.ContainsKey(key))
        {
            decisionMarkers[key] += value;
        }
        else
        {
            decisionMarkers.Add(key, value);
        }
        
        Debug.Log($"Decision marker updated: {key} = {decisionMarkers[key]}");
        
        // Проверка триггеров
        CheckMarkerTriggers(key);
    }
    
    public int GetMarkerValue(string key)
    {
        if (!decisionMarkers.ContainsKey(key))
            return 0;
            
        return decisionMarkers[key];
    }
    
    /// <summary>
    /// A key held at 0 or below counts as absent here, even though GetMarkerValue still returns its
    /// stored value.
    /// </summary>
    public bool HasMarker(string key)
    {
        return decisionMarkers.ContainsKey(key) && decisionMarkers[key] > 0;
    }
    
    // Для сохранения игры
    public List<DecisionMarkerSaveData> GetMarkersForSave()
    {
        List<DecisionMarkerSaveData> markers = new List<DecisionMarkerSaveData>();
        
        foreach (var entry in decisionMarkers)
        {
            markers.Add(new DecisionMarkerSaveData(entry.Key, entry.Value));
        }
        
        return markers;
    }
    
    /// <summary>
    /// Clears the tally first so markers missing from the save are not kept; if markerData repeats
    /// a key, its last value wins.
    /// </summary>
    public void LoadMarkers(List<DecisionMarkerSaveData> markerData)
    {
        decisionMarkers.Clear();
        
        foreach (var marker in markerData)
        {
            decisionMarkers[marker.markerKey] = marker.value;
        }
    }
    
    // Пример функции проверки триггеров
    private void CheckMarkerTriggers(string changedKey)
    {
        // Триггер для деревни
        if (changedKey == "helped_villagers" && GetMarkerValue("helped_villagers") >= 3)
        {
            // Both checks use >=, so the message repeats on every later increase of the same key,
            // for example at 3, 4 and 5.
            Debug.Log("Вы заслужили доверие жителей деревни!");
        }
        
        // Триггер для нарастающей сложности
        if (changedKey == "made_enemies" && GetMarkerValue("made_enemies") >= 2)
        {
            Debug.Log("Ваши враги начинают действовать...");
        }
    }
    
    public void ResetMarkers()
    {
        decisionMarkers.Clear();
    }
}
