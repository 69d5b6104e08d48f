using UnityEngine;

namespace graphtest
{
    /// <summary>
    /// The level's hub: holds the player and the map turn flags, parks a cell event until its
    /// fight is won, and at Start brings up the parts of the level that nothing else starts.
    /// </summary>
    public class GameManager : Singleton<GameManager>
    {
        public Player player;
        /// <summary>Set by PhaseManager; movement and cell highlighting run only while true.</summary>
        public bool isPlayerTurn = false;
        /// <summary>Cleared by MatchSetupSystem when a battle starts and set when it is won.</summary>
        public bool IsBattleFinished { get; set; }

        /// <summary>The event or treasure cell whose events wait for the fight on it to be won.</summary>
        private Cell pendingEventCell;

        /// <summary>
        /// The player comes first: Initialize places the hero and fills the points that movement
        /// and highlighting read. The decks come last, because their opening cards block the
        /// movement that is now running.
        /// </summary>
        private void Start()
        {
            // A run in progress decides the hero; its health and stats then fill the player and the HUD.
            GlobalGameManager run = Singleton<GlobalGameManager>.Instance;
            if (run != null && run.Hero != null) player.heroData = run.Hero;
            player.Initialize();
            if (run != null && run.Hero != null) run.SyncWithPlayer(player);
            UIManager.Instance.SetPortrait(player.heroData.Icon);
            player.GetComponent<PlayerMovement>().Initialize();

            if (CellHighlighter.Instance != null)
            {
                CellHighlighter.Instance.Initialize();
            }

            if (Singleton<StoryManager>.Instance != null)
            {
                Singleton<StoryManager>.Instance.InitializeDecks();
            }
        }

        public void SetPendingEventCell(Cell cell)
        {
            pendingEventCell = cell;
        }

        /// <summary>
        /// Called after every won battle; runs the parked cell's events once, forced, and does
        /// nothing when no cell is parked.
        /// </summary>
        public void TriggerPendingEvent()
        {
            if (pendingEventCell == null) return;

            Cell cell = pendingEventCell;
            pendingEventCell = null;
            cell.TriggerCellEventsImmediately(true);
        }

        public void EndPlayerTurn()
        {
            PhaseManager.Instance.EndPlayerTurn();
        }
    }
}
