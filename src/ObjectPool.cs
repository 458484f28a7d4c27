using System.Collections.Generic;
using UnityEngine;

public class ObjectPool : SingletonMono<ObjectPool>
{
    private List<GameObject> pool = new List<GameObject>();

    /// <summary>
    /// Takes a used object back: it is hidden and kept for reuse.
    /// </summary>
    public void CollectObject(GameObject go)
    {
        go.SetActive(false);
        pool.Add(go);
    }
}
