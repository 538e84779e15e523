/*
 * Swings the object about its z axis between -maxAngle and maxAngle at rotationSpeed degrees per
 * second; with the defaults 30 and 15, each full sweep of 30 degrees takes one second.
 */
using UnityEngine;

public class ObjSwing : MonoBehaviour
{
    RectTransform rect;
    private float roMin = -30f;
    private float roMax = 30f;
    public float rotationSpeed = 30f;
    public float maxAngle = 15f;

    private float timer;
    private bool isLeft;
    void Awake()
    {
        isLeft = false;
        rect = GetComponent<RectTransform>();
    }


    void Start()
    {
    }

    void Update()
    {
        timer += Time.deltaTime / 2 * rotationSpeed / maxAngle;

        float t = Mathf.PingPong(timer, 1);
        float angle = Mathf.Lerp(-maxAngle, maxAngle,t);

        transform.localEulerAngles = new Vector3(0, 0, angle);
    }
}
