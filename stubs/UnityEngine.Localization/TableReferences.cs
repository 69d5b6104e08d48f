// Stand-in for UnityEngine.Localization.Tables.TableReference and TableEntryReference (Unity Localization): which table, which entry.
using System;

namespace UnityEngine.Localization.Tables
{
    /// <summary>Names a string or asset table by its collection name, e.g. "UI".</summary>
    [Serializable]
    public struct TableReference
    {
        [SerializeField] string m_TableCollectionName;

        public string TableCollectionName => m_TableCollectionName ?? "";

        public static implicit operator TableReference(string tableCollectionName)
            => new TableReference { m_TableCollectionName = tableCollectionName };
    }

    /// <summary>Names an entry of a table by its key.</summary>
    [Serializable]
    public struct TableEntryReference
    {
        [SerializeField] string m_Key;

        public string Key => m_Key ?? "";

        public static implicit operator TableEntryReference(string key) => new TableEntryReference { m_Key = key };
    }
}
