/*
 * Holds the player's key and evidence counts and changes them in response to game actions routed
 * through ActionSystem. While enabled, it registers one coroutine performer per add, remove and
 * remove-all action type. Each performer spawns a DamageNumbersPro popup under the matching UI
 * parent and then calls the public Add/Remove methods. Every successful change, whether it comes
 * from a performer or a direct call, raises OnKeysChanged or OnEvidenceChanged with the new total.
 * Listeners can therefore rely on these events alone to stay in sync.
 */
using UnityEngine;
using DamageNumbersPro;
using System;
using System.Collections;
using System.Collections.Generic;


namespace graphtest
{   
    public class ResourcesSystem : Singleton<ResourcesSystem>
    {   
        
        /// <summary>
        /// Serialized so a starting count can be set in the Inspector. The public methods keep it
        /// from going below zero.
        /// </summary>
        [SerializeField]
        private int keys;
        [SerializeField]
        private int evidence;

        [SerializeField] private RectTransform keyParent;
        [SerializeField] private RectTransform clueParent;
        [SerializeField] private DamageNumberGUI addKeyPrefab;
        [SerializeField] private DamageNumberGUI removeKeyPrefab;
        [SerializeField] private DamageNumberGUI addCluePrefab;
        [SerializeField] private DamageNumberGUI removeCluePrefab;

        public int Keys => keys;
        public int Evidence => evidence;

        public event Action<int> OnKeysChanged;
        public event Action<int> OnEvidenceChanged;

        /// <summary>
        /// Performers are attached on enable and detached in OnDisable for the same six action
        /// types, so the two lists must be kept in step when an action type is added.
        /// </summary>
        private void OnEnable()
        {
            ActionSystem.AttachPerformer<AddKeyGA>(AddKeyPerformer);
            ActionSystem.AttachPerformer<RemoveKeyGA>(RemoveKeyPerformer);
            ActionSystem.AttachPerformer<RemoveAllKeysGA>(RemoveAllKeysPerformer);
            ActionSystem.AttachPerformer<AddEvidenceGA>(AddEvidencePerformer);
            ActionSystem.AttachPerformer<RemoveEvidenceGA>(RemoveEvidencePerformer);
            ActionSystem.AttachPerformer<RemoveAllEvidenceGA>(RemoveAllEvidencePerformer);
        }

        private void OnDisable()
        {
            ActionSystem.DetachPerformer<AddKeyGA>();
            ActionSystem.DetachPerformer<RemoveKeyGA>();
            ActionSystem.DetachPerformer<RemoveAllKeysGA>();
            ActionSystem.DetachPerformer<AddEvidenceGA>();
            ActionSystem.DetachPerformer<RemoveEvidenceGA>();
            ActionSystem.DetachPerformer<RemoveAllEvidenceGA>();
        }

        IEnumerator AddKeyPerformer(AddKeyGA action)
        {
            addKeyPrefab.SpawnGUI(keyParent, Vector2.zero, 1f);
            AddKeys(1);
            yield return null;
        }

        /// <summary>
        /// The popup is shown only if a key exists. RemoveKeys(1) is still called at zero, where it
        /// logs the shortfall and returns false without changing the count or raising an event.
        /// </summary>
        IEnumerator RemoveKeyPerformer(RemoveKeyGA action)
        {
            if (keys > 0)
                removeKeyPrefab.SpawnGUI(keyParent, Vector2.zero, 1f);
            RemoveKeys(1);
            yield return null;
        }

        /// <summary>
        /// The current total is captured first so that one popup shows the whole amount. For
        /// example, with 3 keys the popup shows 3, RemoveKeys(3) leaves 0, and OnKeysChanged fires
        /// once with 0. At zero nothing is spawned or changed.
        /// </summary>
        IEnumerator RemoveAllKeysPerformer(RemoveAllKeysGA action)
        {
            int count = keys;
            if (count > 0)
            {
                removeKeyPrefab.SpawnGUI(keyParent, Vector2.zero, count);
                RemoveKeys(count);
            }
            yield return null;
        }

        IEnumerator AddEvidencePerformer(AddEvidenceGA action)
        {
            addCluePrefab.SpawnGUI(clueParent, Vector2.zero, 1f);
            AddEvidence(1);
            yield return null;
        }

        /// <summary>
        /// Mirrors RemoveKeyPerformer for evidence: the popup appears only when evidence is above
        /// zero.
        /// </summary>
        IEnumerator RemoveEvidencePerformer(RemoveEvidenceGA action)
        {
            if (evidence > 0)
                removeCluePrefab.SpawnGUI(clueParent, Vector2.zero, 1f);
            RemoveEvidence(1);
            yield return null;
        }

        IEnumerator RemoveAllEvidencePerformer(RemoveAllEvidenceGA action)
        {
            int count = evidence;
            if (count > 0)
            {
                removeCluePrefab.SpawnGUI(clueParent, Vector2.zero, count);
                RemoveEvidence(count);
            }
            yield return null;
        }

        /// <summary>
        /// Negative amounts are rejected with a warning and no event. Zero is accepted and still
        /// raises OnKeysChanged with the unchanged total.
        /// </summary>
        public void AddKeys(int amount)
        {
            if (amount < 0)
            {
                Debug.LogWarning($"Попытка добавить отрицательное количество ключей: {amount}. Используйте RemoveKeys для уменьшения.");
                return;
            }

            keys += amount;
            OnKeysChanged?.Invoke(keys);
            Debug.Log($"Ключи добавлены. Текущее количество: {keys}");
        }

        /// <summary>
        /// Succeeds only if enough keys exist; the count never goes negative. For example, with
        /// keys = 2, RemoveKeys(3) logs a warning and returns false, while RemoveKeys(2) leaves 0,
        /// raises the event and returns true.
        /// </summary>
        public bool RemoveKeys(int amount)
        {
            if (amount < 0)
            {
                Debug.LogWarning($"Попытка удалить отрицательное количество ключей: {amount}");
                return false;
            }

            if (keys >= amount)
            {
                keys -= amount;
                OnKeysChanged?.Invoke(keys);
                Debug.Log($"Ключи удалены. Текущее количество: {keys}");
                return true;
            }
            else
            {
                Debug.LogWarning($"Недостаточно ключей. Требуется: {amount}, доступно: {keys}");
                return false;
            }
        }

        /// <summary>
        /// Overwrites the total without comparing it to the old value, so the event fires even when
        /// the number is the same.
        /// </summary>
        public void SetKeys(int newAmount)
        {
            if (newAmount < 0)
            {
                Debug.LogWarning($"Попытка установить отрицательное количество ключей: {newAmount}");
                return;
            }

            keys = newAmount;
            OnKeysChanged?.Invoke(keys);
            Debug.Log($"Ключи установлены. Текущее количество: {keys}");
        }

        public void AddEvidence(int amount)
        {
            if (amount < 0)
            {
                Debug.LogWarning($"Попытка добавить отрицательное количество улик: {amount}. Используйте RemoveEvidence для уменьшения.");
                return;
            }

            evidence += amount;
            OnEvidenceChanged?.Invoke(evidence);
            Debug.Log($"Улики добавлены. Текущее количество: {evidence}");
        }

        /// <summary>
        /// Same rules as RemoveKeys, applied to evidence.
        /// </summary>
        public bool RemoveEvidence(int amount)
        {
            if (amount < 0)
            {
                Debug.LogWarning($"Попытка удалить отрицательное количество улик: {amount}");
                return false;
            }

            if (evidence >= amount)
            {
                evidence -= amount;
                OnEvidenceChanged?.Invoke(evidence);
                Debug.Log($"Улики удалены. Текущее количество: {evidence}");
                return true;
            }
            else
            {
                Debug.LogWarning($"Недостаточно улик. Требуется: {amount}, доступно: {evidence}");
                return false;
            }
        }

        public void SetEvidence(int newAmount)
        {
            if (newAmount < 0)
            {
                Debug.LogWarning($"Попытка установить отрицательное количество улик: {newAmount}");
                return;
            }

            evidence = newAmount;
            OnEvidenceChanged?.Invoke(evidence);
            Debug.Log($"Улики установлены. Текущее количество: {evidence}");
        }

        /// <summary>
        /// Zeroes both counts and raises both events, even if they were already zero. No popups are
        /// spawned.
        /// </summary>
        public void ResetResources()
        {
            keys = 0;
            evidence = 0;
            OnKeysChanged?.Invoke(keys);
            OnEvidenceChanged?.Invoke(evidence);
            Debug.Log("Все ресурсы сброшены");
        }
    }
}
