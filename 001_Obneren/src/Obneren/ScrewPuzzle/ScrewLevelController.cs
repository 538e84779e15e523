/*
 * Loads the level list once in Init, then builds each level as child objects of one root and plays
 * it from mouse clicks. Update finds the clicked object, which calls back into OnScrewClicked,
 * OnHoleClicked or OnPlankClicked. Each board change goes through OnLevelChanged, which drops
 * planks that lost their last screw and then checks for failure. Completion comes later, when a
 * fallen plank's Disable reaches OnPlankDisabled and no plank is left. The static members read the
 * one instance stored by Init, so Init must run before LoadLevel, UnloadLevel or the
 * instance-backed accessors.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Obneren.ScrewPuzzle
{
    /// <summary>
    /// Builds the level from its data under StageParent and plays it: a picked screw moves to a free
    /// hole, a plank with no screw left falls into the catcher, all planks down completes the level,
    /// no free hole (or no screw that may move) fails it.
    /// </summary>
    public class ScrewLevelController : MonoBehaviour
    {
        /// <summary>
        /// Resources path of the JSON TextAsset holding all levels.
        /// </summary>
        private const string DATABASE_PATH = "ScrewLevels/Levels";
        /// <summary>
        /// The catcher lies this far below the lowest hole.
        /// </summary>
        private const float CATCHER_DISTANCE = 6f;
        /// <summary>
        /// Click radii are in world units and are compared as squared distances in IsNear.
        /// </summary>
        private const float SCREW_CLICK_RADIUS = 0.4f;
        private const float HOLE_CLICK_RADIUS = 0.4f;
        /// <summary>
        /// Margin added on every side of the box that spans a plank's hole positions.
        /// </summary>
        private const float PLANK_CLICK_MARGIN = 0.5f;

        /// <summary>
        /// Set by Init. Holes, Screws, Planks, SelectedScrew, UnloadLevel and the power-up entry
        /// points dereference it and throw if Init has not run.
        /// </summary>
        private static ScrewLevelController levelController;

        public static ScrewLevelDatabase Database { get; private set; }
        public static Transform StageParent { get; private set; }
        public static int DisplayedLevelIndex { get; private set; }
        /// <summary>
        /// False between levels and after a completion or failure; Update and the click handlers
        /// ignore input while it is false.
        /// </summary>
        public static bool IsRaycastEnabled { get; set; }

        public static event SimpleCallback LevelLoaded;

        private GameObject levelObject;
        private BaseBehavior levelBase;
        private PlanksCatcherBehavior planksCatcher;
        /// <summary>
        /// Holds only active holes. The level data's indices point into this list, and opened extra
        /// holes are appended after them, so those indices stay valid.
        /// </summary>
        private readonly List<BoardHoleBehavior> holes = new List<BoardHoleBehavior>();
        /// <summary>
        /// Unopened extra holes in data order.
        /// </summary>
        private readonly List<BoardHoleBehavior> extraHoles = new List<BoardHoleBehavior>();
        private readonly List<ScrewBehavior> screws = new List<ScrewBehavior>();
        /// <summary>
        /// Planks in data order; FindClickedObject scans the list from the end, so a later plank
        /// wins where planks overlap.
        /// </summary>
        private readonly List<PlankBehavior> planks = new List<PlankBehavior>();
        private ScrewBehavior selectedScrew;
        /// <summary>
        /// Keeps a level from reporting completion or failure more than once.
        /// </summary>
        private bool isLevelFinished;

        public static IReadOnlyList<BoardHoleBehavior> Holes => levelController.holes;
        public static IReadOnlyList<ScrewBehavior> Screws => levelController.screws;
        public static IReadOnlyList<PlankBehavior> Planks => levelController.planks;
        public static ScrewBehavior SelectedScrew => levelController.selectedScrew;

        public void Init()
        {
            levelController = this;

            // A missing or empty asset gives an empty level list, so any later LoadLevel index
            // fails in GetLevel.
            Database = ScrewLevelDatabase.Load(DATABASE_PATH);
            StageParent = new GameObject("Screw Stage").transform;
        }

        public void LoadLevel(int index, SimpleCallback onLevelLoaded)
        {
            // Unloading first clears the previous level's objects and the power-up selection; on
            // the first load it only clears empty lists.
            UnloadLevel();

            DisplayedLevelIndex = index;
            // An index outside the level list throws here, before any state is reset.
            BuildLevel(Database.GetLevel(index));

            isLevelFinished = false;
            IsRaycastEnabled = true;

            // Callers hear that the level loaded before the failure check runs, even when the
            // level fails at once.
            onLevelLoaded?.Invoke();
            LevelLoaded?.Invoke();

            // A level may start with no way to play.
            CheckLevelFailed();
        }

        public void ReloadStage()
        {
            // This rebuilds every object from the level data, so all progress on the board is
            // lost.
            LoadLevel(DisplayedLevelIndex, null);
        }

        public static void UnloadLevel()
        {
            ScrewPUController.ResetSelection();

            ScrewLevelController controller = levelController;
            controller.selectedScrew = null;
            controller.holes.Clear();
            controller.extraHoles.Clear();
            controller.screws.Clear();
            controller.planks.Clear();
            controller.levelBase = null;
            controller.planksCatcher = null;

            if (controller.levelObject != null)
            {
                // Inactive at once, so nothing of the old level plays until it is destroyed.
                controller.levelObject.SetActive(false);
                // Unity destroys the object at the end of the frame, which is why it is
                // deactivated above.
                Destroy(controller.levelObject);
                // Cleared so that a second unload skips this block.
                controller.levelObject = null;
            }

            IsRaycastEnabled = false;
        }

        private void BuildLevel(ScrewLevelData data)
        {
            // This root holds every object CreateObject makes, so destroying it removes the whole
            // level.
            levelObject = new GameObject(data.name);
            levelObject.transform.SetParent(StageParent);
            levelObject.transform.localPosition = Vector3.zero;

            // The base is the fallback click target when nothing else is hit.
            GameObject baseObject = CreateObject("Base", Vector3.zero);
            baseObject.AddComponent<BoxCollider2D>();
            levelBase = baseObject.AddComponent<BaseBehavior>();

            float lowestY = 0;
            for (int i = 0; i < data.holes.Length; i++)
            {
                BoardHoleBehavior hole = CreateHole("Hole " + i, data.holes[i]);
                hole.Activate();
                holes.Add(hole);

                // Tracks the lowest y among the active holes. For holes at y 2, -1 and 3 this
                // gives -1, so the catcher goes to -7. Extra holes are not counted.
                if (i == 0 || data.holes[i][1] < lowestY) lowestY = data.holes[i][1];
            }

            // Only extraHoles is optional; holes, planks and screws are read without a null check.
            if (data.extraHoles != null)
            {
                for (int i = 0; i < data.extraHoles.Length; i++)
                {
                    BoardHoleBehavior hole = CreateHole("Extra Hole " + i, data.extraHoles[i]);
                    // Kept out of holes, so clicks, IsFree and the failure check ignore it until
                    // ActivateExtraHole opens it.
                    hole.Discard();
                    extraHoles.Add(hole);
                }
            }

            // The x of the catcher does not matter, because PlankBehavior compares only y.
            GameObject catcherObject = CreateObject("Planks Catcher", new Vector3(0, lowestY - CATCHER_DISTANCE, 0));
            catcherObject.AddComponent<BoxCollider2D>();
            planksCatcher = catcherObject.AddComponent<PlanksCatcherBehavior>();

            for (int i = 0; i < data.planks.Count; i++)
            {
                ScrewPlankData plankData = data.planks[i];
                // Plank and cover indices refer to the active holes built above, so they can never
                // name an extra hole.
                List<BoardHoleBehavior> plankHoles = GetHoles(plankData.holes);
                List<BoardHoleBehavior> coveredHoles = GetHoles(plankData.covers);

                // The plank lies over its own holes, centred on them.
                Vector3 position = Vector3.zero;
                foreach (BoardHoleBehavior hole in plankHoles) position += hole.transform.localPosition;
                // Holes at (0,0) and (2,2) put the plank at (1,1). A plank with no holes stays at
                // the origin and is released at once, because IsHeld is false over an empty list.
                if (plankHoles.Count > 0) position /= plankHoles.Count;

                GameObject plankObject = CreateObject("Plank " + i, position);
                plankObject.AddComponent<Rigidbody2D>();
                plankObject.AddComponent<BoxCollider2D>();
                PlankBehavior plank = plankObject.AddComponent<PlankBehavior>();
                // The int from the data is cast without a range check.
                plank.Init(this, planksCatcher, (PlankType)plankData.type, plankHoles, coveredHoles);
                planks.Add(plank);
            }

            for (int i = 0; i < data.screws.Length; i++)
            {
                // Screw indices likewise point into the active holes only.
                BoardHoleBehavior hole = holes[data.screws[i]];
                GameObject screwObject = CreateObject("Screw " + i, hole.transform.localPosition);
                ScrewBehavior screw = screwObject.AddComponent<ScrewBehavior>();
                screw.Init(this, hole);
                screws.Add(screw);
            }

            // A plank with no screw at the start is not held.
            ReleaseFreePlanks();
        }

        /// <summary>
        /// Every object is parented to levelObject, so it must already exist.
        /// </summary>
        private GameObject CreateObject(string name, Vector3 localPosition)
        {
            GameObject gameObject = new GameObject(name);
            gameObject.transform.SetParent(levelObject.transform);
            gameObject.transform.localPosition = localPosition;
            return gameObject;
        }

        private BoardHoleBehavior CreateHole(string name, float[] position)
        {
            GameObject holeObject = CreateObject(name, new Vector3(position[0], position[1], 0));
            BoardHoleBehavior hole = holeObject.AddComponent<BoardHoleBehavior>();
            hole.Init(this);
            return hole;
        }

        private List<BoardHoleBehavior> GetHoles(int[] indices)
        {
            List<BoardHoleBehavior> result = new List<BoardHoleBehavior>();
            // A null index array gives an empty list, so a plank with no covers covers nothing.
            if (indices == null) return result;

            foreach (int index in indices) result.Add(holes[index]);
            return result;
        }

        #region Play

        private void Update()
        {
            // Acts only on the frame the left button goes down.
            if (!IsRaycastEnabled || levelObject == null || !Input.GetMouseButtonDown(0)) return;

            Camera camera = GameManager.Instance.screwPuzzleCamera.GetComponent<Camera>();
            // Only x and y of this point are used later; IsNear and IsOverPlank ignore z.
            Vector3 clickPosition = camera.ScreenToWorldPoint(Input.mousePosition);

            IClickableObject clickedObject = FindClickedObject(clickPosition);
            if (clickedObject != null) clickedObject.OnObjectClicked(clickPosition);
        }

        /// <summary>
        /// The object under the click, topmost first: screw, hole, plank, then the base.
        /// </summary>
        private IClickableObject FindClickedObject(Vector3 clickPosition)
        {
            // Screws are tested before holes, so a click on a screw sitting in a hole picks the
            // screw. Where radii overlap, the first screw in the list wins.
            foreach (ScrewBehavior screw in screws)
            {
                if (IsNear(screw.Position, clickPosition, SCREW_CLICK_RADIUS)) return screw;
            }

            foreach (BoardHoleBehavior hole in holes)
            {
                // A covered hole can still be returned here; OnHoleClicked then rejects it through
                // IsFree.
                if (hole.IsActive && IsNear(hole.Position, clickPosition, HOLE_CLICK_RADIUS)) return hole;
            }

            for (int i = planks.Count - 1; i >= 0; i--)
            {
                PlankBehavior plank = planks[i];
                if (plank.IsOnBoard && IsOverPlank(plank, clickPosition)) return plank;
            }

            // Reached when nothing else matched, so every click lands on some object.
            return levelBase;
        }

        private static bool IsNear(Vector3 position, Vector3 clickPosition, float radius)
        {
            float dx = position.x - clickPosition.x;
            float dy = position.y - clickPosition.y;
            // The squared comparison avoids a square root. For example, a click 0.3 off on both
            // axes gives 0.18 against 0.16, which is a miss.
            return dx * dx + dy * dy <= radius * radius;
        }

        private static bool IsOverPlank(PlankBehavior plank, Vector3 clickPosition)
        {
            // isFirst stays true for a plank with no holes, so such a plank is never hit. For
            // holes at x 0 and 2, the hit range on x runs from -0.5 to 2.5.
            bool isFirst = true;
            float minX = 0, maxX = 0, minY = 0, maxY = 0;
            foreach (BoardHoleBehavior hole in plank.Holes)
            {
                Vector3 position = hole.Position;
                if (isFirst || position.x < minX) minX = position.x;
                if (isFirst || position.x > maxX) maxX = position.x;
                if (isFirst || position.y < minY) minY = position.y;
                if (isFirst || position.y > maxY) maxY = position.y;
                isFirst = false;
            }

            return !isFirst &&
                   clickPosition.x >= minX - PLANK_CLICK_MARGIN && clickPosition.x <= maxX + PLANK_CLICK_MARGIN &&
                   clickPosition.y >= minY - PLANK_CLICK_MARGIN && clickPosition.y <= maxY + PLANK_CLICK_MARGIN;
        }

        public void OnScrewClicked(ScrewBehavior screw)
        {
            // The Contains check ignores screws that are no longer part of this level.
            if (!IsRaycastEnabled || !screws.Contains(screw)) return;

            // A selected RemoveScrew takes the click first, even on a covered screw.
            if (ScrewPUController.TryApplyToScrew(screw)) return;

            if (selectedScrew == screw)
            {
                screw.SetSelected(false);
                selectedScrew = null;
                return;
            }

            // A covered screw cannot be selected, and any previous selection stays as it was.
            if (IsCovered(screw.Hole)) return;

            if (selectedScrew != null) selectedScrew.SetSelected(false);
            selectedScrew = screw;
            screw.SetSelected(true);
        }

        public void OnHoleClicked(BoardHoleBehavior hole)
        {
            // The hole must be active, empty and uncovered; otherwise the click is ignored and the
            // selection stays.
            if (!IsRaycastEnabled || selectedScrew == null || !IsFree(hole)) return;

            ScrewBehavior screw = selectedScrew;
            // Cleared before PlaceInto, which also clears the screw's own IsSelected.
            selectedScrew = null;
            screw.PlaceInto(hole);

            OnLevelChanged();
        }

        public void OnPlankClicked(PlankBehavior plank)
        {
            if (!IsRaycastEnabled || !planks.Contains(plank)) return;

            // A plank click does something only while DestroyPlank is selected.
            ScrewPUController.TryApplyToPlank(plank);
        }

        public void OnScrewRemoved(ScrewBehavior screw)
        {
            // Only a screw that was still in the level triggers the update.
            if (!DropScrew(screw)) return;

            OnLevelChanged();
        }

        /// <summary>
        /// Takes the screw out of the level; false when it was not in it.
        /// </summary>
        private bool DropScrew(ScrewBehavior screw)
        {
            // Remove returns false for a screw already dropped or left over from an unloaded
            // level.
            if (!screws.Remove(screw)) return false;
            if (selectedScrew == screw) selectedScrew = null;

            Destroy(screw.gameObject);
            return true;
        }

        public void OnPlankDisabled(PlankBehavior plank)
        {
            // Disable marks the plank as being disabled before calling here, so the last plank
            // counts itself. The loop returns at the first plank still present.
            if (isLevelFinished || !planks.Contains(plank)) return;

            foreach (PlankBehavior levelPlank in planks)
            {
                if (!levelPlank.IsBeingDisabled) return;
            }

            isLevelFinished = true;
            IsRaycastEnabled = false;
            ScrewGameController.OnLevelCompleted();
        }

        /// <summary>
        /// DestroyPlank power-up: the plank's screws go and the plank falls.
        /// </summary>
        public static void DestroyPlank(PlankBehavior plank)
        {
            // Each screw is dropped without its own update, and a single OnLevelChanged runs after
            // the plank flies.
            ScrewLevelController controller = levelController;
            foreach (BoardHoleBehavior hole in plank.Holes)
            {
                ScrewBehavior screw = hole.Screw;
                if (screw == null) continue;

                // Cleared here because DropScrew does not touch the hole, and IsHeld reads
                // hole.Screw.
                hole.Screw = null;
                controller.DropScrew(screw);
            }

            plank.Fly();
            controller.OnLevelChanged();
        }

        /// <summary>
        /// AddExtraHole power-up: opens the level's next extra hole. False when none is left.
        /// </summary>
        public static bool ActivateExtraHole()
        {
            ScrewLevelController controller = levelController;
            if (controller.extraHoles.Count == 0) return false;

            BoardHoleBehavior hole = controller.extraHoles[0];
            // Extra holes open in data order.
            controller.extraHoles.RemoveAt(0);
            hole.Activate();
            // Added to holes so that it becomes clickable and counts as free in the failure check.
            controller.holes.Add(hole);
            return true;
        }

        public static bool IsFree(BoardHoleBehavior hole)
        {
            return hole.IsActive && hole.Screw == null && !IsCovered(hole);
        }

        public static bool IsCovered(BoardHoleBehavior hole)
        {
            // Only planks still on the board cover holes; a falling plank does not.
            foreach (PlankBehavior plank in levelController.planks)
            {
                if (plank.Covers(hole)) return true;
            }

            return false;
        }

        private void OnLevelChanged()
        {
            // Planks are released first so that a plank that just lost its last screw stops
            // covering holes before the failure check looks at them.
            ReleaseFreePlanks();
            CheckLevelFailed();
        }

        private void ReleaseFreePlanks()
        {
            foreach (PlankBehavior plank in planks)
            {
                // Fly makes IsOnBoard false, so the same plank is never released twice.
                if (plank.IsOnBoard && !plank.IsHeld) plank.Fly();
            }
        }

        /// <summary>
        /// Fails the level when planks are still up and no screw can move: no free hole, or every
        /// screw lies under a plank.
        /// </summary>
        private void CheckLevelFailed()
        {
            if (isLevelFinished) return;

            bool isPlankOnBoard = false;
            foreach (PlankBehavior plank in planks)
            {
                if (plank.IsOnBoard) isPlankOnBoard = true;
            }

            // Once every plank is falling or gone, failure is no longer possible; completion then
            // arrives through OnPlankDisabled.
            if (!isPlankOnBoard) return;

            bool hasFreeHole = false;
            foreach (BoardHoleBehavior hole in holes)
            {
                if (IsFree(hole)) hasFreeHole = true;
            }

            bool hasMovableScrew = false;
            foreach (ScrewBehavior screw in screws)
            {
                // A screw under a plank cannot be selected, so it cannot move.
                if (!IsCovered(screw.Hole)) hasMovableScrew = true;
            }

            // For example, one free hole with both screws covered, or all screws free but no free
            // hole, fails the level.
            if (hasFreeHole && hasMovableScrew) return;

            isLevelFinished = true;
            IsRaycastEnabled = false;
            if (selectedScrew != null) selectedScrew.SetSelected(false);
            selectedScrew = null;

            ScrewGameController.OnLevelFailed();
        }

        #endregion
    }
}
