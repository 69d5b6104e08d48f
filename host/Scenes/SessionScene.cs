using UnityEngine;

namespace GameHost
{
    /// <summary>
    /// The session scene: the systems that live across the menu and the levels (saves, the run,
    /// the asset registry, music, shared sounds, decision markers, one-time choices, cleanup).
    /// </summary>
    public static class SessionScene
    {
        public static void Build()
        {
            new GameObject("SaveSystem").AddComponent<SaveSystem>();
            new GameObject("GlobalGameManager").AddComponent<GlobalGameManager>();
            new GameObject("GameDataRegistry").AddComponent<GameDataRegistry>()
                .Set("allHeroes", Assets.All<HeroData>().ToArray())
                .Set("allPotions", Assets.All<PotionData>().ToArray())
                .Set("allCards", Assets.All<CardData>().ToArray());
            new GameObject("MusicManager").AddComponent<MusicManager>();

            var sound = new GameObject("SoundSystem");
            var ui = sound.AddComponent<AudioSource>();
            ui.playOnAwake = false;
            var narrator = new GameObject("Narrator");
            narrator.transform.SetParent(sound.transform);
            var narratorSource = narrator.AddComponent<AudioSource>();
            narratorSource.playOnAwake = false;
            var system = sound.AddComponent<SoundSystem>()
                .Set("narratorAS", narratorSource)
                .Set("unlockDoorClip", Clip("unlock_door", 1f))
                .Set("endTurnClip", Clip("end_turn", 1f));
            system.ui_audioAS = ui;

            new GameObject("DecisionManager").AddComponent<DecisionManager>();
            new GameObject("ChoiceStateManager").AddComponent<ChoiceStateManager>();
            new GameObject("GlobalCleanupManager").AddComponent<GlobalCleanupManager>();
        }

        /// <summary>A silent placeholder clip of that length.</summary>
        public static AudioClip Clip(string name, float seconds) => AudioClip.Create(name, (int)(44100 * seconds), 1, 44100, false);
    }
}
