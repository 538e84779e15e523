/*
 * Drifts a cloud left at a set speed and fades it in from transparent over 0.5 seconds each time
 * it is enabled. Once its x passes the left limit, it deactivates and runs the hide callback. Init
 * supplies limit, speed and callback; until then the speed is 0.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;

public class ParkCloud : MonoBehaviour
{
    private float leftLimitXPos; // 控制回收的左边界位置
    private float cloudSpeed;
    private UnityAction _onHide;

    public void Init(float limitX, float speed, UnityAction onHide)
    {
        leftLimitXPos = limitX;
        cloudSpeed = speed;
        _onHide = onHide;
    }
    private void OnEnable()
    {
        SpriteRenderer cloudSprite = GetComponent<SpriteRenderer>();
        cloudSprite.color = new Color(1f, 1f, 1f, 0f);
        cloudSprite.DOFade(1f, 0.5f);
    }

    private void Update()
    {
        // 向左平移
        transform.Translate(Vector3.left * Time.deltaTime * cloudSpeed);

        // 检查是否超出左边界，超出则回收
        if (transform.position.x < leftLimitXPos)
        {
            // Deactivated before the callback, so the controller already sees it as hidden.
            gameObject.SetActive(false);
            _onHide?.Invoke();
        }
    }
}
