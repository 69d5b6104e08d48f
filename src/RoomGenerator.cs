/*
 * Builds a layout of room prefabs on an integer grid by a random walk, both in the editor and at
 * run time. Generate places the start room at the origin, then repeatedly tries to attach a random
 * prefab to the current room, and finally attaches the end room to any placed room. TryAttachRoom
 * lines up facing anchors of two rooms and asks CanPlace whether the new room's cells are free.
 * CreateRoomInstance then spawns the object and records its cells in occupiedCells, which is the
 * only collision state. Each Generate call rebuilds placedRooms and occupiedCells from scratch.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[ExecuteAlways]
public class RoomGenerator : MonoBehaviour
{
    [Header("Prefabs")]
    public List<GameObject> RoomPrefabs = new List<GameObject>();
    public GameObject StartRoomPrefab;
    public GameObject EndRoomPrefab;

    [Header("Generation Settings")]
    public int MaxRooms = 10;
    public int Seed = 0;
    public bool ClearOldRoomsOnGenerate = true;
    public bool AutoGenerateOnStart = false;

    [Header("Debug")]
    public bool DrawGizmos = true;

    /// <summary>
    /// Rooms placed by the last Generate call, in placement order. They serve as attach points and
    /// are drawn as gizmos.
    /// </summary>
    private List<RoomInstance> placedRooms = new List<RoomInstance>();
    /// <summary>
    /// Grid cells taken by any placed room. Only cells are stored here, not anchors.
    /// </summary>
    private HashSet<Vector2Int> occupiedCells = new HashSet<Vector2Int>();
    private System.Random rng;

    void Start()
    {
        if (Application.isPlaying && AutoGenerateOnStart)
            Generate();
    }

    [ContextMenu("Generate")]
    public void Generate()
    {
        if (StartRoomPrefab == null || EndRoomPrefab == null || RoomPrefabs.Count == 0)
        {
            Debug.LogError("Не назначены префабы комнат!");
            return;
        }

        // A Seed of zero gives a different layout on each run. Any other value repeats the same
        // sequence of random choices, and so the same layout for the same prefabs.
        rng = Seed == 0 ? new System.Random() : new System.Random(Seed);
        if (ClearOldRoomsOnGenerate)
        {
            // Iterates from the last child down, so destroying a child does not shift the indices
            // still to visit. DestroyImmediate also works outside play mode.
            for (int i = transform.childCount - 1; i >= 0; i--)
                DestroyImmediate(transform.GetChild(i).gameObject);
        }

        placedRooms.Clear();
        occupiedCells.Clear();

        // ---------------------------
        // 1) СТАРТ
        // ---------------------------
        RoomPrefabComponent startData = StartRoomPrefab.GetComponent<RoomPrefabComponent>();
        var startRoom = CreateRoomInstance(startData, Vector2Int.zero);
        startRoom.IsStart = true;
        placedRooms.Add(startRoom);

        // The walk continues from current. MaxRooms counts the start and end rooms, so the loop
        // below makes MaxRooms - 2 attempts, which is 8 for MaxRooms = 10. A failed attempt still
        // uses up one iteration, so fewer rooms may be placed.
        RoomInstance current = startRoom;

        // ---------------------------
        // 2) ПРОСТАЯ RANDOM WALK ГЕНЕРАЦИЯ
        // ---------------------------
        for (int i = 0; i < MaxRooms - 2; i++)
        {
            GameObject randomPrefab = RoomPrefabs[rng.Next(RoomPrefabs.Count)];
            RoomPrefabComponent prefabData = randomPrefab.GetComponent<RoomPrefabComponent>();

            // When no anchor pair fits, the walk jumps to a randomly chosen room that is already
            // placed and tries again from there on the next iteration.
            if (!TryAttachRoom(current, prefabData, out RoomInstance newRoom))
            {
                // Не смогли присоединить, берем другую комнату случайную
                current = placedRooms[rng.Next(placedRooms.Count)];
                continue;
            }

            placedRooms.Add(newRoom);
            current = newRoom;
        }

        // =========================================================
        // 3) ФИНАЛ: ПРИСОЕДИНЯЕМ ЛЮБУЮ КОМНАТУ, ЧТОБЫ ПОСТАВИТЬ КОНЕЦ
        // =========================================================

        RoomPrefabComponent endData = EndRoomPrefab.GetComponent<RoomPrefabComponent>();

        // The end room gets up to 30 tries against random placed rooms. If all of them fail, the
        // layout has no end room and the logged count does not include it.
        for (int attempt = 0; attempt < 30; attempt++)
        {
            RoomInstance anyRoom = placedRooms[rng.Next(placedRooms.Count)];

            if (TryAttachRoom(anyRoom, endData, out RoomInstance endRoom))
            {
                endRoom.IsEnd = true;
                placedRooms.Add(endRoom);
                break;
            }
        }

        Debug.Log($"Генерация завершена. Комнат: {placedRooms.Count}");
    }

    // ======================================================
    // ======================================================
    //          ИНСТАНЦИРОВАНИЕ ОДНОЙ КОМНАТЫ
    // ======================================================

    RoomInstance CreateRoomInstance(RoomPrefabComponent prefab, Vector2Int origin)
    {
        GameObject roomObject = Instantiate(prefab.gameObject, transform);
        // The suffix is the number of rooms placed so far, taken before the new room is added, so
        // the start room gets _0.
        roomObject.name = prefab.name + $"_{placedRooms.Count}";
        // Grid x maps to world X and grid y maps to world Z, with one cell per world unit.
        roomObject.transform.position = new Vector3(origin.x, 0, origin.y);

        RoomInstance inst = new RoomInstance
        {
            Prefab = prefab,
            GameObject = roomObject,
            Origin = origin
        };

        foreach (var cell in prefab.Cells)
        {
            // Cell offsets are rounded to whole units, so prefab cells must sit on integer local X
            // and Z positions to line up with other rooms.
            Vector2Int world = origin + Vector2Int.RoundToInt(new Vector2(cell.localPos.x, cell.localPos.z));
            occupiedCells.Add(world);
        }

        return inst;
    }

    // ======================================================
    // ======================================================
    //       ПРИСОЕДИНЕНИЕ КОМНАТЫ
    // ======================================================

    bool TryAttachRoom(RoomInstance fromRoom, RoomPrefabComponent targetPrefab, out RoomInstance newRoom)
    {
        newRoom = null;

        // перебираем якоря комнаты
        var fromAnchors = fromRoom.Prefab.Anchors.OrderBy(x => rng.Next()).ToList();

        foreach (var fromAnchor in fromAnchors)
        {
            // The new room's anchor must face the opposite way. For example, an anchor facing
            // (1,0) pairs only with anchors facing (-1,0).
            Vector2Int desiredDir = -fromAnchor.direction;

            var targetAnchors = targetPrefab.Anchors
                .Where(a => a.direction == desiredDir)
                .OrderBy(x => rng.Next())
                .ToList();

            // Worked example: the from-room origin is (0,0), the from-anchor is at local (2,0)
            // facing (1,0), and the to-anchor is at local (-1,0) facing (-1,0). Then pos = (0,0) +
            // (2,0) - (-1,0) = (3,0). That puts the to-anchor on grid (2,0), the same spot as the
            // from-anchor.
            foreach (var toAnchor in targetAnchors)
            {
                // вычисляем смещение
                Vector2Int pos =
                    fromRoom.Origin +
                    new Vector2Int(Mathf.RoundToInt(fromAnchor.localPos.x), Mathf.RoundToInt(fromAnchor.localPos.z)) -
                    new Vector2Int(Mathf.RoundToInt(toAnchor.localPos.x), Mathf.RoundToInt(toAnchor.localPos.z));

                // проверка на то, что клетки не заняты
                if (!CanPlace(targetPrefab, pos))
                    continue;

                // если всё ок — создаём экземпляр
                newRoom = CreateRoomInstance(targetPrefab, pos);
                // The first free anchor pair wins. Rooms are only created here, so a failed search
                // leaves no object behind.
                return true;
            }
        }

        return false;
    }

    // ======================================================
    // ======================================================
    //            ПРОВЕРКА КЛЕТОК
    // ======================================================

    bool CanPlace(RoomPrefabComponent prefab, Vector2Int origin)
    {
        // Only overlap with earlier rooms is checked. A prefab with no cells can always be placed.
        foreach (var cell in prefab.Cells)
        {
            Vector2Int world = origin + Vector2Int.RoundToInt(new Vector2(cell.localPos.x, cell.localPos.z));

            if (occupiedCells.Contains(world))
                return false;
        }

        return true;
    }

    // ======================================================
    // ======================================================
    //              DEBUG GIZMOS
    // ======================================================

    private void OnDrawGizmos()
    {
        if (!DrawGizmos || placedRooms == null)
            return;

        foreach (var r in placedRooms)
        {
            // The start room is green, the end room red and all others dim grey. Anchors of every
            // room are drawn in yellow, with a ray along their facing.
            Gizmos.color = r.IsStart ? Color.green : r.IsEnd ? Color.red : Color.white * 0.6f;

            foreach (var cell in r.Prefab.Cells)
            {
                Vector3 pos = new Vector3(r.Origin.x + cell.localPos.x, 0, r.Origin.y + cell.localPos.z);
                Gizmos.DrawCube(pos + Vector3.up * 0.1f, Vector3.one * 0.4f);
            }

            Gizmos.color = Color.yellow;
            foreach (var a in r.Prefab.Anchors)
            {
                Vector3 pos = new Vector3(r.Origin.x + a.localPos.x, 0, r.Origin.y + a.localPos.z);
                Gizmos.DrawSphere(pos + Vector3.up * 0.4f, 0.15f);
                Gizmos.DrawRay(pos + Vector3.up * 0.4f, new Vector3(a.direction.x, 0, a.direction.y) * 0.5f);
            }
        }
    }

    /// <summary>
    /// Per-room record of which prefab was placed, its spawned object, its grid origin and whether
    /// it is the start or the end room.
    /// </summary>
    [System.Serializable]
    public class RoomInstance
    {
        public RoomPrefabComponent Prefab;
        public GameObject GameObject;
        public Vector2Int Origin;
        public bool IsStart;
        public bool IsEnd;
    }
}
