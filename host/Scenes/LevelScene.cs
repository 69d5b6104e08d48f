/*
 * Builds the newspaper-office level in a fixed order inside Build: the cell registry is cleared,
 * then cameras, board, hero and map systems come first, then HUD, events, story and music, then
 * GameManager, the battle systems, the links between map and battle, and the run tools. s_Cells
 * maps each room id to its Cell; BuildBoard fills it and the link, event, hero and potion code
 * reads it by id. s_Player is set by BuildPlayer and handed to GameManager and LinkBattle, so
 * those must run after it. InScene finds components by searching this scene's root objects,
 * including inactive ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using DamageNumbersPro;
using graphtest;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.SceneManagement;

namespace GameHost
{
    /// <summary>
    /// The level "MOTD_NewspaperOffice": a small newspaper-office board (start, corridor, storeroom
    /// with a key, office and archive events, a locked door, one-way stairs, a guarded press room),
    /// the hero, the map systems, the HUD, the event and story systems, then the battle systems.
    /// </summary>
    public static partial class LevelScene
    {
        /// <summary>
        /// InScene looks the scene up by this name, so the level must be loaded under it.
        /// </summary>
        public const string SceneName = "MOTD_NewspaperOffice";

        static graphtest.Player s_Player;
        static GameObject s_MainCamera;
        /// <summary>
        /// Keyed by the ids in Rooms; Link, AddCellEvent, BuildPlayer and BuildPotions index into
        /// it, so it must be filled before they run.
        /// </summary>
        static readonly Dictionary<int, Cell> s_Cells = new Dictionary<int, Cell>();

        public static void Build()
        {
            // Cleared so every entry comes from this build, not from an earlier one.
            s_Cells.Clear();
            new GameObject("SceneInitializer").AddComponent<SceneInitializer>();
            new GameObject("ActionSystem").AddComponent<ActionSystem>();
            BuildCameras();
            // The board comes before the hero because BuildPlayer places the player on s_Cells[0].
            BuildBoard();
            BuildPlayer();
            BuildHud();
            BuildEvents();
            BuildStory();
            BuildMusic();
            // After the map's HUD and systems, so they have started before it brings up the hero and the decks.
            new GameObject("GameManager").AddComponent<graphtest.GameManager>().player = s_Player;
            // The battle part must exist before LinkBattle searches the scene for its HeroView and
            // MatchSetupSystem.
            BuildBattle();
            LinkBattle();
            // Last, because it needs the HUD's rect, the pause menu's GameMenuManager and the
            // office cell built above.
            BuildRunTools();
        }

        /// <summary>
        /// If no part implements one of these, its call in Build does nothing.
        /// </summary>
        static partial void BuildBattle();
        static partial void BuildRunTools();

        // ---- cameras ----

        static void BuildCameras()
        {
            var main = new GameObject("Main Camera");
            s_MainCamera = main;
            main.tag = "MainCamera";
            main.AddComponent<Camera>();
            // Rooms span x from -4 to 6 and z from 0 to 2, so x = 1 and z = 1 is the board's
            // centre; pitched 90° about x, the camera looks straight down from a height of 14.
            main.transform.position = new Vector3(1f, 14f, 1f);
            main.transform.rotation = Quaternion.Euler(90f, 0f, 0f);

            var cards = new GameObject("CameraCards");
            // Its depth of 1 is above the main camera's default depth, so it renders after the
            // main camera.
            cards.AddComponent<Camera>().depth = 1;
            cards.AddComponent<CameraCards>();
            cards.transform.position = new Vector3(0f, 0f, -10f);
        }

        // ---- board ----

        static readonly (int id, string name, float x, float z, Cell.CellType type)[] Rooms =
        {
            (0, "Lobby", 0f, 0f, Cell.CellType.Empty),
            (1, "Corridor", 2f, 0f, Cell.CellType.Empty),
            (2, "Storeroom", 4f, 0f, Cell.CellType.Treasure),
            (3, "Office", 2f, 2f, Cell.CellType.Event),
            (4, "Archive", 4f, 2f, Cell.CellType.Event),
            (5, "PressRoom", 6f, 0f, Cell.CellType.Event),
            (6, "Stairs", -2f, 0f, Cell.CellType.Empty),
            (7, "Cellar", -4f, 0f, Cell.CellType.Empty),
        };

        /// <summary>
        /// Rooms sit two units apart on the x–z plane; each gets a Cell with a collider, a hidden
        /// target sprite and five standing spots.
        /// </summary>
        static void BuildBoard()
        {
            var board = new GameObject("Board");
            var graph = board.AddComponent<GraphManager>();
            // Materials are handed over under field names: grey for empty cells, yellow for
            // events, red for enemies, blue for treasure, plus one material for each link kind.
            graph.Set("emptyMaterial", Mat("CellEmpty", new Color(0.6f, 0.6f, 0.6f)))
                 .Set("eventMaterial", Mat("CellEvent", new Color(0.9f, 0.8f, 0.2f)))
                 .Set("enemyMaterial", Mat("CellEnemy", new Color(0.8f, 0.2f, 0.2f)))
                 .Set("treasureMaterial", Mat("CellTreasure", new Color(0.2f, 0.7f, 0.9f)))
                 .Set("openConnectionMaterial", Mat("LinkOpen", Color.white))
                 .Set("oneWayConnectionMaterial", Mat("LinkOneWay", new Color(1f, 0.6f, 0f)))
                 .Set("lockedConnectionMaterial", Mat("LinkLocked", Color.red));

            foreach (var room in Rooms)
            {
                var go = new GameObject(room.name);
                go.transform.SetParent(board.transform, false);
                go.transform.position = new Vector3(room.x, 0f, room.z);
                var box = go.AddComponent<BoxCollider>();
                // On the two-unit grid, a 1.6-wide collider leaves a 0.4 gap between neighbouring
                // cells.
                box.size = new Vector3(1.6f, 0.2f, 1.6f);
                go.AddComponent<MeshRenderer>();
                var cell = go.AddComponent<Cell>();
                cell.cellId = room.id;
                cell.type = room.type;
                var target = new GameObject("Target");
                target.transform.SetParent(go.transform, false);
                target.AddComponent<SpriteRenderer>();
                // The target marker starts hidden and is reached through targetSprite.
                target.SetActive(false);
                cell.targetSprite = target;
                var spots = new Transform[5];
                for (int i = 0; i < spots.Length; i++)
                {
                    var spot = new GameObject("Spot" + i).transform;
                    spot.SetParent(go.transform, false);
                    // Spot 0 is the centre. Odd spots go to x = -0.5 and even spots to x = 0.5;
                    // spots 1–2 go to z = 0.5 and 3–4 to z = -0.5. So spot 1 is at (-0.5, 0.5) and
                    // spot 4 is at (0.5, -0.5).
                    spot.localPosition = i == 0 ? Vector3.zero : new Vector3(i % 2 == 0 ? 0.5f : -0.5f, 0f, i <= 2 ? 0.5f : -0.5f);
                    spots[i] = spot;
                }
                cell.positions = spots;
                // A repeated id in Rooms would replace the earlier cell here.
                s_Cells[room.id] = cell;
            }

            // The office runs its story event once; the archive can be replayed for a point.
            AddCellEvent(s_Cells[3], "Event_Office", oneTime: true);
            AddCellEvent(s_Cells[4], "Event_Archive", oneTime: false);
            // The press room also runs its event only once; it is the easternmost cell, at x = 6.
            AddCellEvent(s_Cells[5], "Event_Press", oneTime: true);
            s_Cells[5].spawnDirection = Cell.Direction.East;

            // Links name cells by room id, so they can only be built after the loop above.
            // Lobby–corridor–storeroom and corridor–office are open. Corridor–archive is locked.
            // Storeroom to press room runs one way until it becomes two-way, lobby–stairs is
            // one-way, and stairs–cellar is open.
            var links = new List<GraphConnection>
            {
                Link(0, 1, ConnectionType.Bidirectional),
                Link(1, 2, ConnectionType.Bidirectional),
                Link(1, 3, ConnectionType.Bidirectional),
                Link(1, 4, ConnectionType.Locked),
                Link(2, 5, ConnectionType.AtoB_BecomesBidirectional),
                Link(0, 6, ConnectionType.BtoA),
                Link(6, 7, ConnectionType.Bidirectional),
            };
            graph.Set("connections", links);
        }

        /// <summary>
        /// Every link asks for one key, whatever its type; an id missing from s_Cells throws
        /// KeyNotFoundException.
        /// </summary>
        static GraphConnection Link(int a, int b, ConnectionType type) => new GraphConnection
        {
            cellA = s_Cells[a],
            cellB = s_Cells[b],
            connectionType = type,
            requiredKeys = 1,
        };

        /// <summary>A CustomEvent whose onTrigger draws the event card, as a designer wires it.</summary>
        static void AddCellEvent(Cell cell, string card, bool oneTime)
        {
            // The cell holds a story setup whose start card is the named event asset; the
            // CustomEvent's onTrigger calls its DrawEventCard. A replay costs 1, and the card name
            // doubles as the description.
            var setup = cell.gameObject.AddComponent<StorySetupSystem>();
            setup.StartCard = Assets.Get<EventCardData>(card);
            var ev = cell.gameObject.AddComponent<CustomEvent>();
            ev.Set("isOneTimeEvent", oneTime).Set("replayCost", 1).Set("eventDescription", card);
            UnityEngine.Events.UnityEventTools.AddPersistentListener(
                (UnityEngine.Events.UnityEvent)Inspector.Get(ev, "onTrigger"), setup.DrawEventCard);
        }

        // ---- the hero and the map systems ----

        static void BuildPlayer()
        {
            var start = s_Cells[0];
            var go = new GameObject("Player");
            go.transform.position = start.transform.position;
            var editorFigure = new GameObject("EditorFigure");
            editorFigure.transform.SetParent(go.transform, false);
            var line = new GameObject("PathLine");
            line.transform.SetParent(go.transform, false);
            var pathRenderer = line.AddComponent<LineRenderer>();
            pathRenderer.material = Mat("PathPreview", new Color(0f, 1f, 1f));

            var player = go.AddComponent<graphtest.Player>();
            player.currentCell = start;
            // The hero starts on the lobby with a full allowance of movement points.
            player.currentMovementPoints = player.maxMovementPoints;
            // The first HeroData asset becomes the hero; if there is none, FirstOrDefault leaves
            // heroData null.
            player.heroData = Assets.All<HeroData>().FirstOrDefault();
            player.EditorGameObject = editorFigure;
            player.playerAS = go.AddComponent<AudioSource>();
            go.AddComponent<PlayerMovement>().Set("pathRenderer", pathRenderer);
            s_Player = player;

            // Reachable cells show in green, partly reachable ones in yellow and unreachable ones
            // in dark grey.
            var highlighter = new GameObject("CellHighlighter").AddComponent<CellHighlighter>();
            highlighter.reachableMaterial = Mat("Reachable", Color.green);
            highlighter.partiallyReachableMaterial = Mat("PartlyReachable", Color.yellow);
            highlighter.unreachableMaterial = Mat("Unreachable", new Color(0.3f, 0.3f, 0.3f));

            var enemyPrefab = EngineLoop.BuildPrefab(() =>
            {
                var e = new GameObject("Enemy");
                e.layer = 2;    // Ignore Raycast: clicks go through the figure to its cell
                var figure = new GameObject("EditorFigure");
                figure.transform.SetParent(e.transform, false);
                e.AddComponent<SpriteRenderer>();
                var enemy = e.AddComponent<Enemy>();
                enemy.EditorGameObject = figure;
                enemy.enemyAS = e.AddComponent<AudioSource>();
                var box = e.AddComponent<BoxCollider>();
                box.size = new Vector3(0.4f, 1f, 0.4f);
                return e;
            });
            var enemies = new GameObject("EnemyManager").AddComponent<EnemyManager>();
            // Enemies spawn from the prefab built above, using one of the two enemy data assets.
            enemies.Set("enemyPrefab", enemyPrefab)
                   .Set("enemyDatas", new[] { Assets.Get<EnemyData>("Enemy_Thug"), Assets.Get<EnemyData>("Enemy_Hunter") });
        }

        /// <summary>Links the map systems to the battle systems the battle part built (found in this scene).</summary>
        static void LinkBattle()
        {
            var heroView = InScene<HeroView>();
            // Each link is made only when the battle part produced that component, so the level
            // still builds without one.
            if (heroView != null) s_Player.heroView = heroView;
            var match = InScene<MatchSetupSystem>();
            // The EnemyManager made in BuildPlayer is always present here, so only the
            // MatchSetupSystem needs a null check.
            if (match != null) InScene<EnemyManager>().Set("matchSetup", match);
        }

        // ---- helpers ----

        /// <summary>A component of this scene, active or not (the inspector's object picker).</summary>
        static T InScene<T>() where T : Component =>
            SceneManager.GetSceneByName(SceneName).GetRootGameObjects()
                .SelectMany(r => r.GetComponentsInChildren<T>(true)).FirstOrDefault();

        /// <summary>
        /// Local placement: SetParent with false keeps the child's local zero position under the
        /// parent.
        /// </summary>
        static GameObject Child(string name, Transform parent)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent, false);
            return go;
        }

        /// <summary>
        /// Half a second long: 22050 samples at 44100 Hz, one channel, not streamed.
        /// </summary>
        static AudioClip Clip(string name) => AudioClip.Create(name, 22050, 1, 44100, false);
        static List<AudioClip> Clips(string name) => new List<AudioClip> { Clip(name) };

        /// <summary>A named placeholder material of one colour.</summary>
        static Material Mat(string name, Color color)
        {
            // Created without running a constructor; only the name and colour set below are given
            // to it.
            var m = (Material)RuntimeHelpers.GetUninitializedObject(typeof(Material));
            m.name = name;
            m.color = color;
            return m;
        }

        static LocalizedString Loc(string table, string entry) => new LocalizedString(table, entry);

        /// <summary>A popup prefab (Damage Numbers Pro GUI) with its fixed left text.</summary>
        static DamageNumberGUI Popup(string name, string leftText = "") => EngineLoop.BuildPrefab(() =>
        {
            // A RectTransform is added up front so the popup can live under a UI canvas.
            var dn = new GameObject(name, typeof(RectTransform)).AddComponent<DamageNumberGUI>();
            dn.leftText = leftText;
            return dn;
        });
    }
}
