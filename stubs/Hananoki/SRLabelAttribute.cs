// Stand-in for Hananoki.LibSREditor (Hananoki's SerializeReference editor library): the label a [SerializeReference] class shows in the type menu.
using System;

namespace Hananoki.LibSREditor
{
    /// <summary>The name a class shows in the inspector's type menu for [SerializeReference] fields.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class SRLabelAttribute : Attribute
    {
        public SRLabelAttribute(string label) { Label = label; }

        public string Label { get; }
    }
}
