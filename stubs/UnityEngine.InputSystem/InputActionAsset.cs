// Stand-in for UnityEngine.InputSystem.InputActionAsset, InputActionMap and IInputActionCollection(2) (Unity Input System): action maps read from .inputactions JSON.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace UnityEngine.InputSystem
{
    /// <summary>A set of actions that can be enabled together and searched by name.</summary>
    public interface IInputActionCollection : IEnumerable<InputAction>
    {
        bool Contains(InputAction action);
        void Enable();
        void Disable();
    }

    public interface IInputActionCollection2 : IInputActionCollection
    {
        InputAction FindAction(string actionNameOrId, bool throwIfNotFound = false);
    }

    /// <summary>A named group of actions, e.g. "Player".</summary>
    public sealed class InputActionMap : IInputActionCollection2
    {
        readonly List<InputAction> m_Actions = new List<InputAction>();

        public InputActionMap(string name = null)
        {
            this.name = name;
        }

        public string name { get; }
        internal string id;
        public bool enabled => m_Actions.Count > 0 && m_Actions.All(a => a.enabled);

        internal InputAction AddAction(string name)
        {
            var action = new InputAction(name) { actionMap = this };
            m_Actions.Add(action);
            return action;
        }

        /// <summary>The action with this name (any case) or id; null, or an exception with throwIfNotFound, when none.</summary>
        public InputAction FindAction(string actionNameOrId, bool throwIfNotFound = false)
        {
            var action = m_Actions.FirstOrDefault(a => string.Equals(a.name, actionNameOrId, StringComparison.OrdinalIgnoreCase) || a.id == actionNameOrId);
            if (action == null && throwIfNotFound) throw new ArgumentException($"No action '{actionNameOrId}' in '{name}'", nameof(actionNameOrId));
            return action;
        }

        public bool Contains(InputAction action) => m_Actions.Contains(action);
        public void Enable() { foreach (var a in m_Actions) a.Enable(); }
        public void Disable() { foreach (var a in m_Actions) a.Disable(); }
        public IEnumerator<InputAction> GetEnumerator() => m_Actions.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>The action maps of an .inputactions file.</summary>
    public class InputActionAsset : ScriptableObject, IInputActionCollection2
    {
        readonly List<InputActionMap> m_Maps = new List<InputActionMap>();

        /// <summary>
        /// Reads the .inputactions JSON: {"name": ..., "maps": [{"name": "Player", "id": ..., "actions": [{"name": "Menu", "id": ...}, ...],
        /// "bindings": [...]}]}. Bindings are not read: actions are performed by the host.
        /// </summary>
        public static InputActionAsset FromJson(string json)
        {
            var asset = CreateInstance<InputActionAsset>();
            using var doc = JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip });
            var root = doc.RootElement;
            if (root.TryGetProperty("name", out var assetName)) asset.name = assetName.GetString();
            foreach (var m in root.GetProperty("maps").EnumerateArray())
            {
                var map = new InputActionMap(m.GetProperty("name").GetString()) { id = Id(m) };
                if (m.TryGetProperty("actions", out var actions))
                    foreach (var a in actions.EnumerateArray()) map.AddAction(a.GetProperty("name").GetString()).id = Id(a);
                asset.m_Maps.Add(map);
            }
            return asset;
        }

        static string Id(JsonElement e) => e.TryGetProperty("id", out var id) ? id.GetString() : null;

        /// <summary>The map with this name (any case) or id; null, or an exception with throwIfNotFound, when none.</summary>
        public InputActionMap FindActionMap(string nameOrId, bool throwIfNotFound = false)
        {
            var map = m_Maps.FirstOrDefault(m => string.Equals(m.name, nameOrId, StringComparison.OrdinalIgnoreCase) || m.id == nameOrId);
            if (map == null && throwIfNotFound) throw new ArgumentException($"No action map '{nameOrId}' in '{name}'", nameof(nameOrId));
            return map;
        }

        /// <summary>An action by "Map/Action", by name in any map, or by id.</summary>
        public InputAction FindAction(string actionNameOrId, bool throwIfNotFound = false)
        {
            int slash = actionNameOrId.IndexOf('/');
            var action = slash >= 0
                ? FindActionMap(actionNameOrId.Substring(0, slash))?.FindAction(actionNameOrId.Substring(slash + 1))
                : m_Maps.Select(m => m.FindAction(actionNameOrId)).FirstOrDefault(a => a != null);
            if (action == null && throwIfNotFound) throw new ArgumentException($"No action '{actionNameOrId}' in '{name}'", nameof(actionNameOrId));
            return action;
        }

        public bool Contains(InputAction action) => m_Maps.Any(m => m.Contains(action));
        public void Enable() { foreach (var m in m_Maps) m.Enable(); }
        public void Disable() { foreach (var m in m_Maps) m.Disable(); }
        public IEnumerator<InputAction> GetEnumerator() => m_Maps.SelectMany(m => m).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
