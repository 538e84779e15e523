/*
 * Tutorial lifecycle of init, start, finish and unload, with progress and status flags.
 */
using UnityEngine.Events;

namespace Obneren
{
	public interface ITutorial 
	{
        /// <summary>
        /// A format string: the tutorial's ID fills {0} to form a per-tutorial save key.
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
