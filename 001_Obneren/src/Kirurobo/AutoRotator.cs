/*
 * Spins an object about its own local Y axis at a set speed.
 */
using UnityEngine;

namespace Kirurobo
{
    public class AutoRotator : MonoBehaviour
    {
        public float angularVelocity = 90f; // 角速度（度/秒）
        private Vector3 rotationAxis = Vector3.up; // 旋转轴

        private Quaternion initialLocalRotation;

        void Start()
        {
            // 存储物体初始的局部旋转
            initialLocalRotation = transform.localRotation;
        }

        void Update()
        {
            // 计算新旋转（基于初始旋转 + 自转）
            Quaternion spin = Quaternion.Euler(0f, Time.time * angularVelocity, 0f);
            // The angle comes from Time.time, not from adding up frames. At 90 degrees a second, 2
            // seconds gives 180 degrees.
            transform.localRotation = initialLocalRotation * spin;
        }
    }
}
