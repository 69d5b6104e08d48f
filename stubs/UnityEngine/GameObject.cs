// Stand-in for UnityEngine.GameObject (Unity engine): components, active state, name, tag, layer, scene, Find.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> ComponentList = new List<Component>();
        internal SceneData m_Scene;
        internal bool m_ActiveSelf = true;
        internal bool m_ActiveApplied;

        /// <summary>
        /// Any string is accepted as a tag in this stub, while Unity throws a UnityException when
        /// the tag is not defined in the tag manager.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, Type.EmptyTypes) { }
        public GameObject(string name, params Type[] components)
            : this(name, components.Contains(typeof(RectTransform)), Engine.SceneForNewObjects)
        {
            Engine.RefreshActive(this);
            foreach (var t in components)
                if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
        }

        /// <summary>A bare object with its transform, placed in a scene without lifecycle calls.</summary>
        internal GameObject(string name, bool rect, SceneData scene)
        {
            this.name = name;
            m_Scene = scene;
            ComponentList.Add(rect ? new RectTransform() : new Transform());
            ComponentList[0].m_GameObject = this;
            Engine.Objects.Add(this);
        }

        public Transform transform => (Transform)ComponentList[0];
        public GameObject gameObject => this;
        public Scene scene => new Scene(m_Scene);
        public bool activeSelf => m_ActiveSelf;
        public bool activeInHierarchy
            => !m_Destroyed && m_ActiveSelf && m_Scene != null && m_Scene.live && (transform.m_Parent?.gameObject.activeInHierarchy ?? true);

        public void SetActive(bool value)
        {
            // A destroyed object ignores the call in this stub, while Unity throws a
            // MissingReferenceException.
            if (m_Destroyed || m_ActiveSelf == value) return;
            m_ActiveSelf = value;
            Engine.RefreshActive(this);
        }

        public bool CompareTag(string t) => tag == t;

        internal void MoveToScene(SceneData s)
        {
            m_Scene = s;
            foreach (Transform c in transform) c.gameObject.MoveToScene(s);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type == typeof(RectTransform) && !(transform is RectTransform)) transform.BecomeRect();
                return transform;
            }
            // Only the first type named by each RequireComponent is added here, while Unity adds
            // every type the attribute names.
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(rc.m_Type0) == null) AddComponent(rc.m_Type0);
            var c = (Component)Activator.CreateInstance(type, true);
            c.m_GameObject = this;
            SerializationRules.FillDefaults(c);
            ComponentList.Add(c);
            Engine.OnComponentAdded(c);
            return c;
        }

        public Component GetComponent(Type type)
        {
            foreach (var c in ComponentList) if (type.IsInstanceOfType(c) && !c.m_Destroyed) return c;
            return null;
        }
        public T GetComponent<T>()
        {
            foreach (var c in ComponentList) if (c is T t && !c.m_Destroyed) return t;
            return default;
        }
        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }
        public T[] GetComponents<T>() => ComponentList.Where(c => !c.m_Destroyed).OfType<T>().ToArray();

        internal IEnumerable<GameObject> SelfAndDescendants(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) yield break;
            yield return this;
            foreach (var child in transform.m_Children.ToArray())
                foreach (var g in child.gameObject.SelfAndDescendants(includeInactive)) yield return g;
        }

        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
            => SelfAndDescendants(includeInactive).SelectMany(g => g.GetComponents<T>()).ToArray();

        public T GetComponentInParent<T>(bool includeInactive = false)
        {
            for (Transform t = transform; t != null; t = t.parent)
                if (includeInactive || t.gameObject.activeInHierarchy)
                {
                    var c = t.gameObject.GetComponent<T>();
                    if (c != null) return c;
                }
            return default;
        }

        static IEnumerable<GameObject> LiveActive()
            => Engine.Objects.Where(g => !g.m_Destroyed && g.activeInHierarchy);

        /// <summary>Finds an active object by name, or by path "a/b/c" from a root.</summary>
        public static GameObject Find(string name)
        {
            if (name.Contains('/'))
            {
                string path = name.TrimStart('/');
                string rootName = path.Split('/')[0];
                foreach (var g in LiveActive().Where(g => g.transform.parent == null && g.name == rootName))
                {
                    var t = path.Length == rootName.Length ? g.transform : g.transform.Find(path.Substring(rootName.Length + 1));
                    if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                }
                return null;
            }
            return LiveActive().FirstOrDefault(g => g.name == name);
        }
    }
}
