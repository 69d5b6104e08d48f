// Stand-in for MoreMountains.Tools.MMReadOnlyAttribute (Feel tools): shows a serialized field read-only in the inspector.
using System;
using UnityEngine;

namespace MoreMountains.Tools
{
    [AttributeUsage(AttributeTargets.Field)]
    public class MMReadOnlyAttribute : PropertyAttribute { }
}
