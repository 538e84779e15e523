using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Reuses copies of a prefab under one parent. Get activates a free copy or makes a new one;
/// Despawn deactivates a copy for reuse, and destroys it when maxCount copies are already free.
/// onCreate runs on each new copy.
/// </summary>
public class ObjectPool
{
    private readonly GameObject _prefab;
    private readonly Transform _parent;
    private readonly int _maxCount;
    private readonly Action<GameObject> _onCreate;
    private readonly Stack<GameObject> _freeObjects = new Stack<GameObject>();

    public List<GameObject> ActiveObjects { get; } = new List<GameObject>();

    public ObjectPool(GameObject prefab, Transform parent, int initCount = 0, int maxCount = int.MaxValue,
        Action<GameObject> onCreate = null)
    {
        _prefab = prefab;
        _parent = parent;
        _maxCount = maxCount;
        _onCreate = onCreate;
        for (int i = 0; i < initCount; i++)
        {
            var obj = Create();
            obj.SetActive(false);
            _freeObjects.Push(obj);
        }
    }

    public GameObject Get()
    {
        var obj = _freeObjects.Count > 0 ? _freeObjects.Pop() : Create();
        obj.SetActive(true);
        ActiveObjects.Add(obj);
        return obj;
    }

    public void Despawn(GameObject obj)
    {
        // A copy is freed once, so it is never handed out twice.
        if (!ActiveObjects.Remove(obj))
        {
            return;
        }

        if (_freeObjects.Count < _maxCount)
        {
            obj.SetActive(false);
            _freeObjects.Push(obj);
        }
        else
        {
            Object.Destroy(obj);
        }
    }

    private GameObject Create()
    {
        var obj = Object.Instantiate(_prefab, _parent);
        _onCreate?.Invoke(obj);
        return obj;
    }
}
