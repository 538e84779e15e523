/*
 * On a click not blocked by a UI overlay, plays the bell sound and its press animation, and shows
 * one money at the bell.
 */
using UnityEngine;

public class PickUpCounterBell : MonoBehaviour
{
    private void OnMouseDown()
    {
        if (GameManager.Instance.IsUIOverlay()) return;

        //播放音效
        AudioManager.Instance.PlayAudio(AudioType.ClickBell);

        //播放动画
        GetComponent<Animator>().Play("press");

        //增加金钱
        GameManager.Instance.ShowMoney(1, transform);
    }
}
