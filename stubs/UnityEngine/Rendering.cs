// Stand-in for UnityEngine renderers, lights and particles (Unity engine): they keep what they would draw and draw nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        [SerializeField] Material m_Material;
        [NonSerialized] bool m_OwnsMaterial;

        public bool enabled { get; set; } = true;

        /// <summary>As in Unity, reading gives this renderer its own copy of a shared material first.</summary>
        public Material material
        {
            get
            {
                if (m_Material != null && !m_OwnsMaterial)
                {
                    m_Material = new Material(m_Material) { name = m_Material.name + " (Instance)" };
                    m_OwnsMaterial = true;
                }
                return m_Material;
            }
            set { m_Material = value; m_OwnsMaterial = false; }
        }

        public Material sharedMaterial => m_Material;

        /// <summary>World box of a unit mesh under the transform.</summary>
        public virtual Bounds bounds => Bounds.OfLocalBox(transform, Vector3.zero, Vector3.one);
    }

    public class MeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public class LineRenderer : Renderer
    {
        readonly List<Vector3> m_Positions = new List<Vector3>();

        public int positionCount
        {
            get => m_Positions.Count;
            set
            {
                while (m_Positions.Count > value) m_Positions.RemoveAt(m_Positions.Count - 1);
                while (m_Positions.Count < value) m_Positions.Add(Vector3.zero);
            }
        }

        public void SetPosition(int index, Vector3 position) => m_Positions[index] = position;
        public Vector3 GetPosition(int index) => m_Positions[index];
        public float widthMultiplier { get; set; } = 1f;
    }

    public class Light : Behaviour
    {
        public Color color { get; set; } = Color.white;
        public float intensity { get; set; } = 1f;
    }

    /// <summary>Plays for its duration of game time, then stops.</summary>
    public class ParticleSystem : Component
    {
        [SerializeField] float m_Duration = 1f;
        [NonSerialized] float m_StopTime = float.NegativeInfinity;

        public void Play() => m_StopTime = Time.time + m_Duration;
        public bool isPlaying => Time.time < m_StopTime;
    }
}
