/*
 * Keeps a fixed set of clouds and reuses them. Start hides each cloud and gives it the left spawn
 * x as its recycle limit, plus a callback that lowers `showCount`. A coroutine then runs forever:
 * every `cloudSpawnDelay` seconds, if a cloud is free, it places a random hidden one inside the
 * rectangle of the four spawn markers.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ParkCloudController : MonoBehaviour
{
    [SerializeField] private List<GameObject> clouds;
    private List<GameObject> hideClouds = new();

    [SerializeField] private float cloudSpeed = 0.5f;
    [SerializeField] private GameObject spawnLeftPos;
    [SerializeField] private GameObject spawnRightPos;
    [SerializeField] private GameObject spawnUpPos;
    [SerializeField] private GameObject spawnDownPos;
    [SerializeField] private float cloudSpawnDelay = 2f;

    /// <summary>
    /// Counts visible clouds: raised when one is spawned and lowered by each cloud's hide callback.
    /// </summary>
    private int showCount = 0;

    void Start()
    {
        foreach (var t in clouds)
        {
            t.SetActive(false);

            t.GetComponent<ParkCloud>().Init(spawnLeftPos.transform.position.x, cloudSpeed, () =>
            {
                showCount--;
            });
        }

        StartCoroutine(SpawnClouds());
    }

    /// <summary>
    /// 在指定时间间隔生成云朵
    /// </summary>
    private IEnumerator SpawnClouds()
    {
        while (true)
        {
            yield return new WaitForSeconds(cloudSpawnDelay);
            // Nothing spawns once every cloud is showing; the next chance comes after the next
            // delay.
            if (showCount < clouds.Count)
            {
                // 在指定范围内随机生成位置
                float x = Random.Range(spawnLeftPos.transform.position.x, spawnRightPos.transform.position.x);
                float y = Random.Range(spawnDownPos.transform.position.y, spawnUpPos.transform.position.y);
                // Rebuilt on each spawn, so only clouds now inactive can be chosen.
                hideClouds = clouds.FindAll(c => !c.activeSelf);
                GameObject select = hideClouds[Random.Range(0, hideClouds.Count)];
                // Clouds spawn at z 0 whatever the markers' z, and a cloud spawned near the left
                // marker is recycled almost at once.
                select.transform.position = new Vector3(x, y, 0);
                select.SetActive(true);
                showCount++;
            }
        }
    }
}
