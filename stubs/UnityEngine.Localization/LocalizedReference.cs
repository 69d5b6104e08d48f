// Stand-in for UnityEngine.Localization.LocalizedReference, LocalizedString and LocalizedAudioClip (Unity Localization): table entries read for the selected locale.
using System;
using System.Collections.Generic;
using UnityEngine.Localization.Settings;
using UnityEngine.Localization.Tables;

namespace UnityEngine.Localization
{
    /// <summary>A table and an entry in it, set in the inspector (serialized) or through the constructor.</summary>
    [Serializable]
    public abstract class LocalizedReference
    {
        [SerializeField] TableReference m_TableReference;
        [SerializeField] TableEntryReference m_TableEntryReference;

        public TableReference TableReference
        {
            get => m_TableReference;
            set => m_TableReference = value;
        }

        public TableEntryReference TableEntryReference
        {
            get => m_TableEntryReference;
            set => m_TableEntryReference = value;
        }

        /// <summary>True when no table or no entry is set.</summary>
        public bool IsEmpty => string.IsNullOrEmpty(m_TableReference.TableCollectionName) || string.IsNullOrEmpty(m_TableEntryReference.Key);
    }

    /// <summary>A string entry; its text comes from the selected locale's string table.</summary>
    [Serializable]
    public class LocalizedString : LocalizedReference
    {
        public LocalizedString() { }

        public LocalizedString(TableReference tableReference, TableEntryReference entryReference)
        {
            TableReference = tableReference;
            TableEntryReference = entryReference;
        }

        /// <summary>The entry's text in the selected locale, or "No translation found for 'key' in Table" when the table lacks it.</summary>
        public string GetLocalizedString()
        {
            string table = TableReference.TableCollectionName, key = TableEntryReference.Key;
            var entries = LocalizationSettings.GetStringTable(LocalizationSettings.SelectedLocale, table);
            if (entries != null && entries.TryGetValue(key, out var text)) return text;
            return $"No translation found for '{key}' in {table}";
        }
    }

    /// <summary>An audio clip entry; assets are blank placeholders, one per locale and entry, named after the entry.</summary>
    [Serializable]
    public class LocalizedAudioClip : LocalizedReference
    {
        static readonly Dictionary<string, AudioClip> s_Clips = new Dictionary<string, AudioClip>();

        /// <summary>The clip for the selected locale: a silent one-second clip named after the entry key.</summary>
        public AudioClip LoadAsset()
        {
            string key = TableEntryReference.Key;
            string id = $"{LocalizationSettings.SelectedLocale?.Identifier.Code}/{TableReference.TableCollectionName}/{key}";
            if (!s_Clips.TryGetValue(id, out var clip) || clip == null)
                s_Clips[id] = clip = AudioClip.Create(key, 44100, 1, 44100, false);
            return clip;
        }
    }
}
