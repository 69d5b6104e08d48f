using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using UnityEngine;
using UnityEngine.Localization;

namespace GameHost
{
    /// <summary>
    /// The game's assets, read from data/assets as the engine reads them: one file per asset,
    /// {"type": "HeroData", "fields": {...}}, named after the asset. Fields follow the engine's rules:
    /// public and [SerializeField] fields, [field: SerializeField] backing fields by property name,
    /// [SerializeReference] objects with "$type", references to other assets by name, blank
    /// placeholders for art and sound, LocalizedString as {"table", "entry"}. One name is one object.
    /// </summary>
    public static class Assets
    {
        const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<string, ScriptableObject> s_Loaded = new Dictionary<string, ScriptableObject>();
        static readonly Dictionary<string, UnityEngine.Object> s_Placeholders = new Dictionary<string, UnityEngine.Object>();
        static readonly Assembly s_Game = typeof(CoreManager).Assembly;

        /// <summary>The folder holding the asset files.</summary>
        public static string Folder => Path.Combine(Application.dataPath, "assets");

        /// <summary>Drops every loaded asset, so the next start reads them afresh.</summary>
        public static void Clear()
        {
            s_Loaded.Clear();
            s_Placeholders.Clear();
        }

        /// <summary>The asset of that name, loaded once.</summary>
        public static T Get<T>(string name) where T : ScriptableObject => (T)Load(name);

        /// <summary>Every asset of that type (subclasses included), sorted by name.</summary>
        public static List<T> All<T>() where T : ScriptableObject
        {
            var list = new List<T>();
            if (!Directory.Exists(Folder)) return list;
            foreach (var file in Directory.GetFiles(Folder, "*.json").OrderBy(f => Path.GetFileNameWithoutExtension(f), StringComparer.Ordinal))
            {
                string name = Path.GetFileNameWithoutExtension(file);
                var type = TypeOf(ReadFile(name).GetProperty("type").GetString());
                if (typeof(T).IsAssignableFrom(type)) list.Add((T)Load(name));
            }
            return list;
        }

        static JsonElement ReadFile(string name)
        {
            string path = Path.Combine(Folder, name + ".json");
            if (!File.Exists(path)) throw new FileNotFoundException("No asset named " + name, path);
            using var doc = JsonDocument.Parse(File.ReadAllText(path));
            return doc.RootElement.Clone();
        }

        static Type TypeOf(string name)
        {
            return s_Game.GetType(name) ?? typeof(UnityEngine.Object).Assembly.GetType(name)
                ?? s_Game.GetTypes().FirstOrDefault(t => t.Name == name || t.FullName == name)
                ?? throw new TypeLoadException("No type named " + name);
        }

        static ScriptableObject Load(string name)
        {
            if (s_Loaded.TryGetValue(name, out var so)) return so;
            var root = ReadFile(name);
            so = ScriptableObject.CreateInstance(TypeOf(root.GetProperty("type").GetString()));
            so.name = name;
            s_Loaded[name] = so;
            if (root.TryGetProperty("fields", out var fields)) ReadFields(fields, so);
            return so;
        }

        /// <summary>The fields the engine serializes: public or [SerializeField]/[SerializeReference], not readonly or [NonSerialized], base classes first.</summary>
        static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            var chain = new List<Type>();
            for (var t = type; t != null && t != typeof(object) && t != typeof(ScriptableObject) && t != typeof(UnityEngine.Object); t = t.BaseType)
                chain.Insert(0, t);
            return chain.SelectMany(t => t.GetFields(Declared)).Where(f =>
                !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) &&
                (f.IsPublic || f.IsDefined(typeof(SerializeField), true) || f.IsDefined(typeof(SerializeReference), true)));
        }

        /// <summary>The JSON key of a field: its name, or the property's name for a backing field.</summary>
        static string KeyOf(FieldInfo f)
        {
            string n = f.Name;
            return n.StartsWith("<") && n.EndsWith(">k__BackingField") ? n.Substring(1, n.IndexOf('>') - 1) : n;
        }

        static void ReadFields(JsonElement json, object target)
        {
            var fields = SerializedFields(target.GetType()).ToDictionary(KeyOf);
            foreach (var p in json.EnumerateObject())
            {
                if (p.Name == "$type") continue;
                if (!fields.TryGetValue(p.Name, out var f))
                    throw new MissingFieldException(target.GetType().Name, p.Name);
                f.SetValue(target, Value(p.Value, f.FieldType, f.IsDefined(typeof(SerializeReference), true), f.GetValue(target)));
            }
        }

        static object Value(JsonElement e, Type t, bool byReference, object existing)
        {
            if (e.ValueKind == JsonValueKind.Null) return null;
            if (t == typeof(string)) return e.GetString();
            if (t == typeof(bool)) return e.GetBoolean();
            if (t.IsEnum) return e.ValueKind == JsonValueKind.String ? Enum.Parse(t, e.GetString()) : Enum.ToObject(t, e.GetInt32());
            if (t.IsPrimitive) return Convert.ChangeType(e.GetDouble(), t);
            if (t.IsArray || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)))
            {
                var elem = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(elem));
                foreach (var item in e.EnumerateArray()) list.Add(Value(item, elem, byReference, null));
                if (!t.IsArray) return list;
                var arr = Array.CreateInstance(elem, list.Count);
                list.CopyTo(arr, 0);
                return arr;
            }
            if (typeof(ScriptableObject).IsAssignableFrom(t)) return Load(e.GetString());
            if (typeof(UnityEngine.Object).IsAssignableFrom(t)) return Placeholder(e.GetString(), t);
            if (typeof(LocalizedReference).IsAssignableFrom(t))
            {
                var r = (LocalizedReference)Activator.CreateInstance(t);
                r.TableReference = e.GetProperty("table").GetString();
                r.TableEntryReference = e.GetProperty("entry").GetString();
                return r;
            }
            if (t == typeof(Vector2)) return new Vector2(e[0].GetSingle(), e[1].GetSingle());
            if (t == typeof(Vector3)) return new Vector3(e[0].GetSingle(), e[1].GetSingle(), e[2].GetSingle());
            if (t == typeof(Color)) return new Color(e[0].GetSingle(), e[1].GetSingle(), e[2].GetSingle(), e.GetArrayLength() > 3 ? e[3].GetSingle() : 1f);
            var type = byReference && e.TryGetProperty("$type", out var tn) ? TypeOf(tn.GetString()) : t;
            var obj = existing != null && existing.GetType() == type && !byReference ? existing : Activator.CreateInstance(type, true);
            ReadFields(e, obj);
            return obj;
        }

        /// <summary>A blank art or sound asset of that name: a 1x1 sprite or texture, a silent one-second clip, a figure prefab with an empty sprite.</summary>
        static UnityEngine.Object Placeholder(string name, Type t)
        {
            string key = t.Name + "/" + name;
            if (s_Placeholders.TryGetValue(key, out var o)) return o;
            if (t == typeof(Sprite)) o = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f));
            else if (t == typeof(Texture2D) || t == typeof(Texture)) o = new Texture2D(1, 1);
            else if (t == typeof(AudioClip)) o = AudioClip.Create(name, 44100, 1, 44100, false);
            else if (t == typeof(GameObject)) o = EngineLoop.BuildPrefab(() => new GameObject(name, typeof(SpriteRenderer)));
            else throw new NotSupportedException($"No placeholder for {t.Name} '{name}'");
            o.name = name;
            return s_Placeholders[key] = o;
        }
    }
}
