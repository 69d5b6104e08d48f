// Stand-in for Unity's serialization-driven cloning (Unity engine): which fields serialize, and Instantiate's deep copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>Unity's rules for which fields of a type are serialized.</summary>
    internal static class SerializationRules
    {
        static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();
        const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
        internal static Type ElementType(Type t) => t.IsArray ? t.GetElementType() : IsList(t) ? t.GetGenericArguments()[0] : null;

        internal static bool IsSerializableType(Type t)
        {
            if (t.IsPrimitive || t == typeof(string) || t.IsEnum || typeof(Object).IsAssignableFrom(t)) return true;
            var e = ElementType(t);
            if (e != null) return (!t.IsArray || t.GetArrayRank() == 1) && ElementType(e) == null && IsSerializableType(e);
            if ((t.Namespace ?? "").StartsWith("System") || t.IsAbstract || t.IsInterface || typeof(Delegate).IsAssignableFrom(t)) return false;
            return t.IsDefined(typeof(SerializableAttribute), false);
        }

        internal static bool IsSerializeReference(FieldInfo f) => f.IsDefined(typeof(SerializeReference), true);

        /// <summary>Public or [SerializeField]/[SerializeReference] instance fields of a serializable type, base classes first.</summary>
        internal static FieldInfo[] SerializedFields(Type type)
        {
            if (s_Fields.TryGetValue(type, out var fs)) return fs;
            var chain = new List<Type>();
            for (var t = type; t != null && t != typeof(object) && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
                chain.Insert(0, t);
            fs = chain.SelectMany(t => t.GetFields(Declared)).Where(f =>
                !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) &&
                (f.IsPublic || f.IsDefined(typeof(SerializeField), true) || IsSerializeReference(f)) &&
                (IsSerializeReference(f) || IsSerializableType(f.FieldType))).ToArray();
            return s_Fields[type] = fs;
        }

        static readonly Dictionary<Type, FieldInfo[]> s_CloneFields = new Dictionary<Type, FieldInfo[]>();

        /// <summary>What Instantiate copies: serialized fields of game types, and all the state that stand-in types keep.</summary>
        internal static FieldInfo[] CloneFields(Type type)
        {
            if (s_CloneFields.TryGetValue(type, out var fs)) return fs;
            var ruled = new HashSet<FieldInfo>(SerializedFields(type));
            var list = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(Component) && t != typeof(Behaviour)
                 && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(Transform); t = t.BaseType)
                list.AddRange(t.GetFields(Declared).Where(f => IsStandIn(t) ? !f.IsDefined(typeof(NonSerializedAttribute), false) : ruled.Contains(f)));
            return s_CloneFields[type] = list.ToArray();
        }

        internal static bool IsStandIn(Type t) => t.Assembly == typeof(Object).Assembly;

        /// <summary>Gives null serialized fields of a new game component the empty values a scene file would load.</summary>
        internal static void FillDefaults(object target)
        {
            if (IsStandIn(target.GetType())) return;
            foreach (var f in SerializedFields(target.GetType()))
                if (f.GetValue(target) == null && !IsSerializeReference(f)) f.SetValue(target, Cloner.DefaultFor(f.FieldType));
        }
    }

    /// <summary>Instantiate: copies a hierarchy and its serialized state, pointing references inside the original at the copies.</summary>
    internal static class Cloner
    {
        sealed class Ctx
        {
            internal readonly Dictionary<object, object> Map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            internal readonly List<(object src, object dst)> Pairs = new List<(object, object)>();
            internal int Depth;
        }

        internal static Object Instantiate(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            var ctx = new Ctx();
            GameObject src = original as GameObject ?? (original as Component)?.gameObject;
            if (src == null)
            {
                Object copy;
                if (original is ScriptableObject)
                {
                    copy = (Object)Create(original.GetType());
                    ctx.Map[original] = copy;
                    CopyFields(original, copy, ctx);
                }
                else copy = original.CloneIdentity();
                copy.name = original.name + "(Clone)";
                return copy;
            }

            SceneData scene = parent != null ? parent.gameObject.m_Scene : Engine.SceneForNewObjects;
            var root = CloneTree(src, scene, ctx);
            root.name = src.name + "(Clone)";
            foreach (var (s, d) in ctx.Pairs) CopyFields(s, d, ctx);

            var t = root.transform;
            if (parent != null)
            {
                t.m_Parent = parent;
                parent.m_Children.Add(t);
                if (worldPositionStays) { t.position = src.transform.position; t.rotation = src.transform.rotation; }
            }
            else if (src.transform.m_Parent != null) { t.m_LocalPosition = src.transform.position; t.m_LocalRotation = src.transform.rotation; }
            if (position.HasValue) { t.position = position.Value; t.rotation = rotation.Value; }
            Engine.RefreshActive(root);
            return (Object)ctx.Map[original];
        }

        static GameObject CloneTree(GameObject src, SceneData scene, Ctx ctx)
        {
            var go = new GameObject(src.name, src.transform is RectTransform, scene)
            {
                m_ActiveSelf = src.m_ActiveSelf, tag = src.tag, layer = src.layer
            };
            ctx.Map[src] = go;
            Transform st = src.transform, dt = go.transform;
            dt.m_LocalPosition = st.m_LocalPosition; dt.m_LocalRotation = st.m_LocalRotation; dt.m_LocalScale = st.m_LocalScale;
            ctx.Map[st] = dt;
            ctx.Pairs.Add((st, dt));
            foreach (var c in src.ComponentList.Skip(1))
            {
                if (c.m_Destroyed) continue;
                var copy = (Component)Create(c.GetType());
                copy.m_GameObject = go;
                if (c is Behaviour b) ((Behaviour)copy).m_Enabled = b.m_Enabled;
                go.ComponentList.Add(copy);
                ctx.Map[c] = copy;
                ctx.Pairs.Add((c, copy));
            }
            foreach (var child in st.m_Children)
            {
                var cc = CloneTree(child.gameObject, scene, ctx);
                cc.transform.m_Parent = dt;
                dt.m_Children.Add(cc.transform);
            }
            return go;
        }

        static object Create(Type t)
        {
            try { return Activator.CreateInstance(t, true); }
            catch (MissingMethodException) { return RuntimeHelpers.GetUninitializedObject(t); }
        }

        static void CopyFields(object src, object dst, Ctx ctx)
        {
            foreach (var f in SerializationRules.CloneFields(src.GetType()))
                f.SetValue(dst, CloneValue(f.GetValue(src), f.FieldType, SerializationRules.IsSerializeReference(f), ctx));
        }

        static object CloneValue(object v, Type declared, bool byReference, Ctx ctx)
        {
            if (v == null) return byReference || ctx.Depth > 7 ? null : DefaultFor(declared);
            var t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string) return v;
            if (v is Object o) return ctx.Map.TryGetValue(o, out var m) ? m : o;
            // Delegates are copied and pointed at the copies by Retarget, while Unity's
            // Instantiate copies no delegate, because its serializer skips delegate fields.
            if (v is Delegate d) return Retarget(d, ctx);
            // A plain serializable object reached twice gives one shared copy here, while Unity's
            // serializer gives each field its own copy unless the field is marked
            // SerializeReference.
            if (ctx.Map.TryGetValue(v, out var seen) && (byReference || !t.IsValueType)) return seen;
            ctx.Depth++;
            try
            {
                if (v is Array arr)
                {
                    var na = Array.CreateInstance(t.GetElementType(), arr.Length);
                    for (int i = 0; i < arr.Length; i++) na.SetValue(CloneValue(arr.GetValue(i), t.GetElementType(), byReference, ctx), i);
                    return na;
                }
                if (SerializationRules.IsList(t))
                {
                    var nl = (IList)Activator.CreateInstance(t);
                    var et = SerializationRules.ElementType(t);
                    foreach (var e in (IList)v) nl.Add(CloneValue(e, et, byReference, ctx));
                    return nl;
                }
                if (t.IsValueType)
                {
                    if (!SerializationRules.IsStandIn(t) || t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Any(f => !f.FieldType.IsValueType))
                        CopyFields(v, v, ctx);
                    return v;
                }
                if (!byReference && !SerializationRules.IsSerializableType(t)) return v;
                var copy = Create(t);
                ctx.Map[v] = copy;
                CopyFields(v, copy, ctx);
                return copy;
            }
            finally { ctx.Depth--; }
        }

        internal static object DefaultFor(Type declared)
        {
            if (declared == typeof(string)) return "";
            if (declared.IsArray) return Array.CreateInstance(declared.GetElementType(), 0);
            if (SerializationRules.IsList(declared)) return Activator.CreateInstance(declared);
            if (typeof(Object).IsAssignableFrom(declared) || typeof(Delegate).IsAssignableFrom(declared) || declared.IsAbstract
                || !SerializationRules.IsSerializableType(declared) || declared.GetConstructor(Type.EmptyTypes) == null) return null;
            return Activator.CreateInstance(declared);
        }

        /// <summary>A listener on an object of the original points at its copy; other listeners stay.</summary>
        static Delegate Retarget(Delegate d, Ctx ctx)
        {
            var parts = d.GetInvocationList();
            if (parts.Length > 1) return Delegate.Combine(parts.Select(p => Retarget(p, ctx)).ToArray());
            if (d.Target is Object o && ctx.Map.TryGetValue(o, out var m))
                return Delegate.CreateDelegate(d.GetType(), m, d.Method);
            return d;
        }
    }
}
