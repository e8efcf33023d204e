using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the spawned copies of each prefab, keyed by the prefab's name. A new copy enters the pool
/// inactive before it is spawned, and a despawned copy is only deactivated, so the next Spawn of the
/// same name takes it again.
/// </summary>
public class PoolManager : MonoBehaviour
{
    public static PoolManager Instance { get; private set; }

    public List<GameObject> prefabs;

    private Dictionary<string, List<GameObject>> pools = new Dictionary<string, List<GameObject>>();

    private void Awake()
    {
        Instance = this;
    }

    public GameObject Spawn(string prefabName, Vector3 position, Quaternion rotation)
    {
        List<GameObject> pool;
        if (!pools.TryGetValue(prefabName, out pool))
        {
            pool = new List<GameObject>();
            pools.Add(prefabName, pool);
        }

        GameObject spawned = pool.Find(x => !x.activeSelf);
        if (spawned == null)
        {
            spawned = Instantiate(prefabs.Find(x => x.name == prefabName), position, rotation);
            spawned.SetActive(false);
            pool.Add(spawned);
        }

        spawned.transform.position = position;
        spawned.transform.rotation = rotation;
        spawned.SetActive(true);
        return spawned;
    }

    public void Despawn(GameObject spawned)
    {
        spawned.SetActive(false);
    }
}
