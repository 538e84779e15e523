/*
 * Base class for scene hotspots that open mini-game panels. On mouse release, unless the build is
 * a demo or UI overlays the scene, it adds PlayLittleGame task progress with the subclass's
 * parameter, plays the click sound, then calls OpenPanel. Subclasses override both hooks; the
 * defaults log an error, and GetTaskParam then returns 1.
 */
using QFramework;
using UnityEngine;

public class SceneClickable : NormalQController
{
    protected virtual int GetTaskParam()
    {
        Debug.LogError("GetTaskParam not override");
        return 1;
    }

    private void OnMouseUp()
    {
        if (GameManager.Instance.IsDemo) return;
        if (GameManager.Instance.IsUIOverlay()) return;
        // Progress is recorded before the panel opens, so it counts even if opening the panel
        // fails.
        this.GetModel<TaskModel>().TaskProgress(TaskType.PlayLittleGame, GetTaskParam());
        AudioManager.Instance.PlayAudio(AudioType.ButtonClick);
        OpenPanel();
    }

    protected virtual void OpenPanel()
    {
        Debug.LogError("OpenPanel not override");
    }
}
