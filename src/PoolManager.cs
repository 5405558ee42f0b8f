using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pools of prefab clones. Free clones wait inactive under a pool root object; SpawnObject takes
/// one out (or makes a new one), moves it to the scene root and activates it, so its Awake and
/// OnEnable run then. ReleaseObject deactivates a clone and puts it back. The pools belong to the
/// scene: when a scene load destroys the root, they start again empty. Only the static members
/// are used; the class is not static because StandingWaves declares a field of this type.
/// </summary>
public class PoolManager
{
    PoolManager() { }

    static GameObject root;
    static Dictionary<GameObject, Stack<GameObject>> freeByPrefab = new Dictionary<GameObject, Stack<GameObject>>();
    static Dictionary<GameObject, GameObject> prefabByClone = new Dictionary<GameObject, GameObject>();
    static HashSet<GameObject> freeClones = new HashSet<GameObject>();

    static Transform Root
    {
        get
        {
            if (root == null)
            {
                // The old root went with its scene, and so did the clones waiting under it.
                freeByPrefab.Clear();
                prefabByClone.Clear();
                freeClones.Clear();

                root = new GameObject("PoolManager");
                // Inactive, so clones made under it are not woken until they are spawned.
                root.SetActive(false);
            }
            return root.transform;
        }
    }

    /// <summary>
    /// Makes clones until the prefab's pool holds at least count free ones.
    /// </summary>
    public static void WarmPool(GameObject prefab, int count)
    {
        if (prefab == null)
        {
            Debug.LogWarning("PoolManager.WarmPool: no prefab given");
            return;
        }
        var free = GetFree(prefab);
        while (free.Count < count)
        {
            free.Push(CreateClone(prefab));
        }
    }

    public static GameObject SpawnObject(GameObject prefab)
    {
        return SpawnObject(prefab, Vector3.zero, Quaternion.identity);
    }

    public static GameObject SpawnObject(GameObject prefab, Vector3 position, Quaternion rotation)
    {
        if (prefab == null)
        {
            Debug.LogWarning("PoolManager.SpawnObject: no prefab given");
            return null;
        }

        var free = GetFree(prefab);
        GameObject clone = null;
        while (free.Count > 0 && clone == null)
        {
            // Entries destroyed since they were pooled are dropped.
            clone = free.Pop();
            if (clone == null) continue;
        }
        if (clone == null)
        {
            clone = CreateClone(prefab);
        }
        freeClones.Remove(clone);

        // Placed while still inactive, so Awake and OnEnable see the spawn position.
        clone.SetActive(false);
        Transform t = clone.transform;
        t.SetParent(null, false);
        t.position = position;
        t.rotation = rotation;
        clone.SetActive(true);
        return clone;
    }

    /// <summary>
    /// Deactivates the clone and returns it to its pool. An object that no pool made is
    /// destroyed instead.
    /// </summary>
    public static void ReleaseObject(GameObject clone)
    {
        if (clone == null) return;

        // Touching the root first clears pools left over from an unloaded scene.
        Transform r = Root;
        GameObject prefab;
        if (!prefabByClone.TryGetValue(clone, out prefab))
        {
            Debug.LogWarning("PoolManager.ReleaseObject: no pool contains " + clone.name);
            Object.Destroy(clone);
            return;
        }
        // Released twice: it is already waiting in the pool.
        if (freeClones.Contains(clone)) return;

        clone.SetActive(false);
        clone.transform.SetParent(r, false);
        freeClones.Add(clone);
        GetFree(prefab).Push(clone);
    }

    static Stack<GameObject> GetFree(GameObject prefab)
    {
        Transform r = Root; // clears pools left over from an unloaded scene
        Stack<GameObject> free;
        if (!freeByPrefab.TryGetValue(prefab, out free))
        {
            free = new Stack<GameObject>();
            freeByPrefab[prefab] = free;
        }
        return free;
    }

    static GameObject CreateClone(GameObject prefab)
    {
        GameObject clone = Object.Instantiate(prefab, Root);
        clone.name = prefab.name;
        clone.SetActive(false);
        prefabByClone[clone] = prefab;
        freeClones.Add(clone);
        return clone;
    }
}
