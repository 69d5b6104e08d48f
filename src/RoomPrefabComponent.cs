/*
 * Describes a room prefab's footprint for the generator: the cells it occupies and the anchors
 * where other rooms may join. ScanLayout reads the children of CellsParent and AnchorsParent into
 * the Cells and Anchors lists and computes Size from the cell positions. It must be run again
 * after the layout changes, because the generator reads only these stored lists. The gizmos also
 * draw the stored lists, not the live children.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class RoomPrefabComponent : MonoBehaviour
{
    [HideInInspector]
    public List<CellPoint> Cells = new List<CellPoint>();

    [HideInInspector]
    public List<AnchorPoint> Anchors = new List<AnchorPoint>();

    [Header("Size purely informational (auto-calculated on scan)")]
    public Vector2Int Size;

    [Header("Optional containers")]
    public Transform CellsParent;
    public Transform AnchorsParent;

    // --- Ручной скан ---
    [ContextMenu("Scan Room Layout")]
    public void ScanLayout()
    {
        // Each scan starts from empty lists, so a missing parent leaves that list empty rather
        // than keeping old entries.
        Cells.Clear();
        Anchors.Clear();

        // CELLS
        if (CellsParent != null)
        {
            // Only direct children are read. Deeper descendants are ignored.
            foreach (Transform child in CellsParent)
            {
                Cells.Add(new CellPoint
                {
                    position = child.position,
                    localPos = child.localPosition
                });
            }
        }

        // ANCHORS
        if (AnchorsParent != null)
        {
            foreach (Transform child in AnchorsParent)
            {
                Vector3 fwd = child.forward;
                // The child's forward vector is flattened onto X and Z and rounded to a whole
                // direction. For example, forward (0.98, 0, 0.17) gives (1,0). A child facing
                // straight up or down flattens to zero and gets (0,0).
                Vector2Int dir = Vector2Int.RoundToInt(new Vector2(fwd.x, fwd.z).normalized);

                Anchors.Add(new AnchorPoint
                {
                    position = child.position,
                    localPos = child.localPosition,
                    direction = dir,
                    name = child.name
                });
            }
        }

        // РАЗМЕР КОМНАТЫ
        if (Cells.Count > 0)
        {
            // The bounds start at the extreme int values so that the first cell sets them. For
            // example, cells at local X from -1 to 2 and Z from 0 to 1 give Size (4, 2). With no
            // cells, Size keeps its previous value.
            int minX = int.MaxValue, maxX = int.MinValue;
            int minZ = int.MaxValue, maxZ = int.MinValue;

            foreach (var c in Cells)
            {
                int x = Mathf.RoundToInt(c.localPos.x);
                int z = Mathf.RoundToInt(c.localPos.z);

                if (x < minX) minX = x;
                if (x > maxX) maxX = x;
                if (z < minZ) minZ = z;
                if (z > maxZ) maxZ = z;
            }

            Size = new Vector2Int(
                maxX - minX + 1,
                maxZ - minZ + 1
            );
        }
    }

    // --- Гизмо-отрисовка ---
    void OnDrawGizmosSelected()
    {
        Gizmos.color = new Color(0, 1, 0, 0.3f);
        foreach (var c in Cells)
        {
            // Local positions are turned into world space through this object's transform, so the
            // markers follow the prefab when it is moved.
            Gizmos.DrawSphere(transform.TransformPoint(c.localPos), 0.2f);
        }

        Gizmos.color = Color.yellow;
        foreach (var a in Anchors)
        {
            Vector3 pos = transform.TransformPoint(a.localPos);
            Gizmos.DrawCube(pos, Vector3.one * 0.25f);
            Gizmos.DrawLine(pos, pos + new Vector3(a.direction.x, 0, a.direction.y) * 0.7f);
        }
    }

    // --- Структуры данных ---
    [System.Serializable]
    public class CellPoint
    {
        public Vector3 position;
        public Vector3 localPos;
    }

    [System.Serializable]
    public class AnchorPoint
    {
        public string name;
        public Vector3 position;
        public Vector3 localPos;
        public Vector2Int direction;
    }
}
