/*
 * Stacks an item's sprite in a pile: each index step lifts it 0.12 units and adds one to its
 * sorting order, so index 2 sits 0.24 up and draws over 0 and 1.
 */
using UnityEngine;

public class DishTrash : MonoBehaviour
{
    public ItemConfig Config;

    public void Init(ItemConfig config, int index, int baseSortingOrder)
    {
        Config = config;
        transform.localPosition = Vector3.zero + index * 0.12f * Vector3.up;
        transform.localScale = Vector3.one;
        GetComponent<SpriteRenderer>().sortingOrder = baseSortingOrder + index;
    }
}
