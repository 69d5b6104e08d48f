// Stand-in for DamageNumbersPro.DamageNumber and DamageNumberGUI (Damage Numbers Pro): popup numbers and texts, spawned as copies of a prefab; nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

namespace DamageNumbersPro
{
    /// <summary>
    /// A popup prefab. Spawn and SpawnGUI make a copy showing a number (and the left text), which removes itself
    /// after lifetime seconds. Every copy spawned is kept in Spawned, so the host and tests can read what was shown.
    /// </summary>
    public class DamageNumber : MonoBehaviour
    {
        public bool enableNumber = true;
        public float number;
        public string leftText = "";
        public float lifetime = 2f;

        /// <summary>The copies spawned since the engine was last reset, oldest first.</summary>
        public static readonly List<DamageNumber> Spawned = new List<DamageNumber>();

        static DamageNumber()
        {
            EngineLoop.Resetting += Spawned.Clear;
        }

        /// <summary>A copy showing newNumber at a world position.</summary>
        public DamageNumber Spawn(Vector3 newPosition, float newNumber)
        {
            var dn = Instantiate(this, newPosition, Quaternion.identity);
            dn.number = newNumber;
            return Shown(dn);
        }

        /// <summary>A copy showing newNumber under a UI parent at an anchored position.</summary>
        public DamageNumber SpawnGUI(RectTransform rectParent, Vector2 anchoredPosition, float newNumber)
        {
            var dn = Instantiate(this, rectParent);
            dn.number = newNumber;
            return Shown(Place(dn, anchoredPosition));
        }

        /// <summary>A copy showing only text (no number) under a UI parent at an anchored position.</summary>
        public DamageNumber SpawnGUI(RectTransform rectParent, Vector2 anchoredPosition, string newLeftText)
        {
            var dn = Instantiate(this, rectParent);
            dn.enableNumber = false;
            dn.leftText = newLeftText;
            return Shown(Place(dn, anchoredPosition));
        }

        static DamageNumber Place(DamageNumber dn, Vector2 anchoredPosition)
        {
            if (dn.transform is RectTransform rt) rt.anchoredPosition = anchoredPosition;
            else dn.transform.localPosition = anchoredPosition;
            return dn;
        }

        static DamageNumber Shown(DamageNumber dn)
        {
            dn.gameObject.SetActive(true);
            Spawned.Add(dn);
            Destroy(dn.gameObject, dn.lifetime);
            return dn;
        }
    }

    /// <summary>A popup living on a UI canvas.</summary>
    public class DamageNumberGUI : DamageNumber { }
}
