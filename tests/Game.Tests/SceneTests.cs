/*
 * Boots the restaurant scene, once or twice, and checks state that survives a second boot or the
 * loss of a panel: a dragged panel's stored position, the language and task model after their
 * panels are destroyed, and the music moving from one track to the next. Each test steps or runs
 * EngineLoop between actions so that frame updates happen before the checks.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Game.Tests
{
    /// <summary>What the scene's own parts do across runs: panel positions and the music's tracks.</summary>
    public class SceneTests : RestaurantScene
    {
        [Fact]
        public void DraggedPanelAloneComesBackMoved()
        {
            Boot();
            var fishing = Panel<FishingPanel>(UIManager.Instance.FishingPanel);
            // The drag runs from the origin to (40, 30), and the later check expects the panel's
            // local position to be (40, 30, 0).
            fishing.OnBeginDrag(new PointerEventData(null) { position = Vector2.zero });
            fishing.OnDrag(new PointerEventData(null) { position = new Vector2(40, 30) });
            fishing.OnEndDrag(new PointerEventData(null));
            Boot(secondRun: true);
            // The music panel was never dragged, so its stored position is still zero. Only the
            // dragged panel comes back moved.
            Assert.Equal(Vector2.zero, GameManager.Instance.GetUIPos(EM_UIGroup.MusicPanel));
            UIManager.Instance.FishingPanel.SetActive(true);
            EngineLoop.Step();
            Assert.Equal(new Vector3(40, 30, 0), UIManager.Instance.FishingPanel.transform.localPosition);
            NoErrors();
        }

        [Fact]
        public void DestroyedPanelsNoLongerFollowLanguageOrTasks()
        {
            // The music and task panels, once opened, go as a scene unload takes them; the
            // language and the task model live on.
            Boot();
            Click(Find<Horn>(), "btn");
            UIManager.Instance.TaskPanel.SetActive(true);
            EngineLoop.Step();
            Object.Destroy(UIManager.Instance.MusicPanel);
            Object.Destroy(UIManager.Instance.TaskPanel);
            // Object.Destroy only takes effect at the end of a frame, so a step is needed before
            // the panels are really gone.
            EngineLoop.Step();

            Click(Panel<MainPanel>(UIManager.Instance.MainPanel), "settingBtn");
            Click(Panel<SettingPanel>(UIManager.Instance.SettingPanel), "languageLeftButton");
            Assert.Equal(SystemLanguage.ChineseTraditional, LocalizationManager.Instance.GetLanguage());
            M<TaskModel>().TaskProgress(TaskType.ClickMail, 1);
            Assert.False(AudioManager.Instance.audioSources[AudioType.FinishTask].isPlaying);
            NoErrors();
        }

        [Fact]
        public void TrackPlaysThroughThenTheNextFollows()
        {
            Boot();
            var music = CrossFadeMusic.Instance;
            int first = music.playIndex;
            // After 30 seconds the first track is still playing. After 40 more, 70 in all,
            // playIndex has moved on by exactly one.
            EngineLoop.Run(30f);
            Assert.Equal(first, music.playIndex);
            EngineLoop.Run(40f);
            Assert.Equal(first + 1, music.playIndex);
            NoErrors();
        }
    }
}
