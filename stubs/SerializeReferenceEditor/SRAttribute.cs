// Stand-in for SerializeReferenceEditor.SRAttribute (Serialize Reference Editor): marks a [SerializeReference] field for the type picker.
using System;
using UnityEngine;

namespace SerializeReferenceEditor
{
    /// <summary>Lets the inspector pick the concrete type of a [SerializeReference] field, list or array.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class SRAttribute : PropertyAttribute { }
}
