using System.Collections.Generic;
using graphtest;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace GameHost
{
    public static partial class LevelScene
    {
        /// <summary>Where the designer's room generator lays out its rooms, away from the board.</summary>
        static readonly Vector3 RoomsOrigin = new Vector3(-100f, 0f, 0f);

        /// <summary>
        /// The run's tools in the level: the save button, the pause menu's web link, the potion bar
        /// and its pickup in the office, and the designer's room generator with its room prefabs.
        /// </summary>
        static partial void BuildRunTools()
        {
            var hud = s_HudRect;

            // Save: a button on the map HUD's stats panel wired to GameSaveManager.SaveGameProgress.
            var saving = new GameObject("GameSaveManager").AddComponent<GameSaveManager>();
            UI.Button("SaveButton", hud.Find("Stats"), Loc("Run", "save").GetLocalizedString(), saving.SaveGameProgress);

            // The pause menu's web link, beside the buttons the HUD gave it.
            var menu = InScene<GameMenuManager>();
            var gameMenu = hud.Find("GameMenu");
            UI.Button("WebButton", gameMenu, Loc("Run", "web").GetLocalizedString(), () => menu.OpenWeb(MainMenuScene.WebUrl));

            BuildPotions(hud);
            BuildRooms();
        }

        /// <summary>The potion bar: four slots, the button prefab, the potion list; the office's event leaves a healing potion.</summary>
        static void BuildPotions(RectTransform hud)
        {
            var bar = UI.Node("Potions", hud);
            var spawn = (RectTransform)UI.Node("Spawn", bar.transform).transform;
            var slots = new PotionSlot[4];
            for (int i = 0; i < slots.Length; i++)
            {
                var slot = UI.Node("Slot" + i, bar.transform);
                slot.transform.localPosition = new Vector3(60f * i, 0f, 0f);
                slots[i] = slot.AddComponent<PotionSlot>();
                slots[i].Set("slotBackground", slot.AddComponent<Image>());
            }

            var datas = Assets.All<PotionData>();
            var potions = Inactive<PotionSystem>("PotionSystem");
            potions.Set("rootCanvas", hud.GetComponent<Canvas>()).Set("spawnParent", spawn)
                   .Set("potionButtonPrefab", PotionButtonPrefab()).Set("potionDatas", datas)
                   .Set("potionSlots", slots);
            potions.gameObject.SetActive(true);

            // The office's event also leaves a healing potion: AddPotion with the list index the inspector holds.
            int healing = datas.IndexOf(Assets.Get<PotionData>("Potion_Healing"));
            var office = s_Cells[3].GetComponent<CustomEvent>();
            UnityEventTools.AddPersistentListener((UnityEvent)Inspector.Get(office, "onTrigger"), () => potions.AddPotion(healing));
        }

        static PotionButton PotionButtonPrefab() => EngineLoop.BuildPrefab(() =>
        {
            var go = new GameObject("PotionButton", typeof(RectTransform));
            go.AddComponent<Image>();
            var button = go.AddComponent<Button>();
            var potion = go.AddComponent<PotionButton>();
            potion.Set("button", button).Set("iconImage", UI.Image("Icon", go.transform))
                  .Set("chargesText", UI.Text("Charges", go.transform))
                  .Set("canvasGroup", go.AddComponent<CanvasGroup>())
                  .Set("potionClip", Clip("PotionDrink"));
            return potion;
        });

        /// <summary>
        /// The designer's room generator (Generate from its context menu) with a start, an end and
        /// two walk rooms as prefabs, each scanned as saved; a room in the scene to scan.
        /// </summary>
        static void BuildRooms()
        {
            var start = EngineLoop.BuildPrefab(() => Room("Room_Start", new[] { (0, 0) }, new[] { (1, 0, 90f) }));
            var end = EngineLoop.BuildPrefab(() => Room("Room_End", new[] { (0, 0) }, new[] { (-1, 0, 270f), (0, -1, 180f) }));
            var hall = EngineLoop.BuildPrefab(() => Room("Room_Hall", new[] { (0, 0), (1, 0), (2, 0) },
                new[] { (-1, 0, 270f), (3, 0, 90f), (1, 1, 0f), (1, -1, 180f) }));
            var corner = EngineLoop.BuildPrefab(() => Room("Room_Corner", new[] { (0, 0), (0, 1), (1, 1) },
                new[] { (-1, 0, 270f), (0, -1, 180f), (2, 1, 90f), (1, 2, 0f) }));
            foreach (var prefab in new[] { start, end, hall, corner }) prefab.GetComponent<RoomPrefabComponent>().ScanLayout();

            var generator = new GameObject("RoomGenerator").AddComponent<RoomGenerator>();
            generator.transform.position = RoomsOrigin;
            generator.StartRoomPrefab = start;
            generator.EndRoomPrefab = end;
            generator.RoomPrefabs = new List<GameObject> { hall, corner };
            generator.MaxRooms = 8;
            generator.Seed = 7;

            var sketch = Room("Room_Sketch", new[] { (0, 0), (0, 1), (1, 0), (1, 1) }, new[] { (-1, 0, 270f), (2, 1, 90f) });
            sketch.transform.position = RoomsOrigin + new Vector3(0f, 0f, -20f);
        }

        /// <summary>A room: cells and anchors as child markers under "Cells" and "Anchors"; an anchor faces where its yaw points.</summary>
        static GameObject Room(string name, (int x, int z)[] cells, (int x, int z, float yaw)[] anchors)
        {
            var go = new GameObject(name);
            var room = go.AddComponent<RoomPrefabComponent>();
            var cellsParent = Child("Cells", go.transform);
            foreach (var (x, z) in cells) Child($"Cell_{x}_{z}", cellsParent.transform).transform.localPosition = new Vector3(x, 0f, z);
            var anchorsParent = Child("Anchors", go.transform);
            foreach (var (x, z, yaw) in anchors)
            {
                var anchor = Child($"Anchor_{x}_{z}", anchorsParent.transform).transform;
                anchor.localPosition = new Vector3(x, 0f, z);
                anchor.localRotation = Quaternion.Euler(0f, yaw, 0f);
            }
            room.CellsParent = cellsParent.transform;
            room.AnchorsParent = anchorsParent.transform;
            return go;
        }
    }
}
