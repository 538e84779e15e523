/*
 * Static entry point for the screw puzzle. The single instance registers itself in Awake, caches
 * and initialises its sibling controllers, and static methods then reach them through it.
 * LoadLevel, ReplayStage and Revive mark the game active, and OnLevelCompleted or OnLevelFailed
 * raise their event once per active period.
 */
using System;
using UnityEngine;

using IngameDebugConsole;

namespace Obneren.ScrewPuzzle
{
    public class ScrewGameController : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake; static members that go through it need Awake to have run first.
        /// </summary>
        private static ScrewGameController gameController;

        [SerializeField, DrawReference]
        private ScrewGameData data;

        [LineSpacer("", 18)]
        #region Controllers

        private ScrewLevelController screwLevelController;
        private ParticlesController particlesController;
        private FloatingTextController floatingTextController;
        private ScrewPUController powerUpController;
        private SkinController skinController;

        #endregion

        /// <summary>
        /// OnLevelCompleted and OnLevelFailed do nothing while this is false, and each clears it, so
        /// a level reports one result. LoadLevel, ReplayStage and Revive set it back to true.
        /// </summary>
        private static bool isGameActive;

        public static ScrewGameData Data => gameController.data;
        public static bool IsGameActive => isGameActive;

        public static event Action OnGameFailed;
        public static event Action OnGameSuccess;


        private void Awake()
        {
            // Assigned before the controllers are initialised, so static accessors such as Data
            // already resolve during their Init calls.
            gameController = this;

            // Cache controllers
            gameObject.CacheComponent(out particlesController);
            gameObject.CacheComponent(out floatingTextController);
            gameObject.CacheComponent(out screwLevelController);
            gameObject.CacheComponent(out powerUpController);
            gameObject.CacheComponent(out skinController);

            // Initialize all controllers
            particlesController.Init();
            floatingTextController.Init();
            skinController.Init();
            powerUpController.Init();
            screwLevelController.Init(); // Must be after powerUPController initialization
        }

        private void Start()
        {
        }

        public void Init()
        {
            // Load a random level
            LoadLevel(ScrewLevelController.Database.GetRandomLevelInd());

            // The loading screen is told it may hide only after the level load has been requested.
            GameLoading.MarkAsReadyToHide();
        }

        private void OpenMainMenu()
        {
            UIController.ShowPage<UIMainMenu>();
        }

        public static void LoadLevel(int index, SimpleCallback onLevelLoaded = null)
        {
            // Set before loading so that a result reported by the new level is not ignored.
            isGameActive = true;
            gameController.screwLevelController.LoadLevel(index, onLevelLoaded);
        }

        public static void OnLevelCompleted()
        {
            if (!isGameActive)
                return;

            isGameActive = false;
            // The sound plays once per active period, because the guard above returns early on any
            // later call.
            AudioController.PlaySound(AudioController.AudioClips.levelComplete);

            OnGameSuccess?.Invoke();
        }

        public static void OnLevelFailed()
        {
            if (!isGameActive)
                return;

            isGameActive = false;
            OnGameFailed?.Invoke();
        }



        #region Debug

        public static void LoadNextLevel(SimpleCallback onLevelLoaded = null)
        {
            // Passes DisplayedLevelIndex unchanged, the same value ReplayLevel passes, so which
            // level loads depends on how the level controller keeps that index.
            LoadLevel(ScrewLevelController.DisplayedLevelIndex, onLevelLoaded);
        }

        public static void ReplayLevel()
        {
            // The stage parent goes back to the world origin before the reload.
            ScrewLevelController.StageParent.position = Vector3.zero;

            LoadLevel(ScrewLevelController.DisplayedLevelIndex);
        }

        public static void ReplayStage()
        {
            // Reactivates the game so the reloaded stage can report a result again.
            isGameActive = true;
            gameController.screwLevelController.ReloadStage();
        }

        public static void ReturnToMenu()
        {
            ScrewLevelController.UnloadLevel();
        }

        public static void Revive()
        {
            isGameActive = true;

            // Input raycasts are switched back on together with reactivating the game.
            ScrewLevelController.IsRaycastEnabled = true;
        }

        #endregion
    }
}
