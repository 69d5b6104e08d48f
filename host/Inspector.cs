using System;
using System.Reflection;

namespace GameHost
{
    /// <summary>
    /// Sets serialized fields the way the inspector does for a designer: by field name, private
    /// [SerializeField] fields and [field: SerializeField] auto-properties included.
    /// </summary>
    public static class Inspector
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        /// <summary>Sets the named field (or the backing field of the named property) and returns the target.</summary>
        public static T Set<T>(this T target, string name, object value)
        {
            Field(target.GetType(), name).SetValue(target, value);
            return target;
        }

        /// <summary>Reads the named field (or the backing field of the named property).</summary>
        public static object Get(object target, string name) => Field(target.GetType(), name).GetValue(target);

        /// <summary>Finds the named field or backing field on the type or its bases.</summary>
        public static FieldInfo Field(Type type, string name)
        {
            for (var t = type; t != null; t = t.BaseType)
            {
                var f = t.GetField(name, Flags | BindingFlags.DeclaredOnly)
                        ?? t.GetField("<" + name + ">k__BackingField", Flags | BindingFlags.DeclaredOnly);
                if (f != null) return f;
            }
            throw new MissingFieldException(type.Name, name);
        }
    }
}
