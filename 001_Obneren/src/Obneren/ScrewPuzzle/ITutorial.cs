using UnityEngine.Events;

namespace Obneren.ScrewPuzzle
{
    /// <summary>
    /// Same shape as Obneren.ITutorial, but it uses this namespace's TutorialID.
    /// </summary>
    public interface ITutorial
    {
        /// <summary>
        /// A string.Format pattern with one argument. For example, an argument of 5 gives
        /// TUTORIAL:5.
        /// </summary>
        public const string SAVE_IDENTIFIER = "TUTORIAL:{0}";

        public TutorialID TutorialID { get; }

        public bool IsActive { get; }
        public bool IsFinished { get; }
        public bool IsInitialised { get; }

        public int Progress { get; }

        public void Init();
        public void StartTutorial();
        public void FinishTutorial();

        public void Unload();
    }
}
