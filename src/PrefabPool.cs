using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Reuses instances of prefabs. Instances are made under the parent given; an instance goes back
/// to the pool when it is deactivated, wherever it has been moved since.
/// </summary>
public class PrefabPool {
	Transform parent;
	Dictionary<GameObject, List<GameObject>> pools = new Dictionary<GameObject, List<GameObject>>();

	public PrefabPool(Transform parent) {
		this.parent = parent;
	}

	List<GameObject> getPool(GameObject prefab) {
		List<GameObject> pool;
		if (!pools.TryGetValue(prefab, out pool)) {
			pool = new List<GameObject>();
			pools[prefab] = pool;
		}
		return pool;
	}

	GameObject create(GameObject prefab, List<GameObject> pool) {
		GameObject go = Object.Instantiate(prefab, parent);
		pool.Add(go);
		return go;
	}

	/// <summary>
	/// Makes inactive instances until the pool holds count of them.
	/// </summary>
	public void warmupPrefabPool(GameObject prefab, int count = 1) {
		List<GameObject> pool = getPool(prefab);
		while (pool.Count < count) {
			create(prefab, pool).SetActive(false);
		}
	}

	/// <summary>
	/// An inactive pooled instance, else a new one; either way it is returned active.
	/// </summary>
	public GameObject getInstance(GameObject prefab) {
		List<GameObject> pool = getPool(prefab);
		GameObject go = pool.Find(g => !g.activeSelf);
		if (go == null) {
			go = create(prefab, pool);
		}
		go.SetActive(true);
		return go;
	}

	public void deactivateAll(GameObject prefab) {
		foreach (GameObject go in getPool(prefab)) {
			go.SetActive(false);
		}
	}
}
