/*
 * Checks that a PrefabPool parents its instances under the given transform, makes a new active
 * instance while earlier ones are in use, and reuses an instance once it is deactivated.
 */
using UnityEngine;
using Xunit;

public class PrefabPoolTests
{
	[Fact]
	public void DeactivatedInstanceIsHandedOutAgainAndNewOneMadeWhenNoneFree()
	{
		EngineHost.Reset();
		Transform parent = new GameObject("parent").transform;
		GameObject prefab = new GameObject("prefab");
		EngineHost.MakePrefab(prefab);
		PrefabPool pool = new PrefabPool(parent);
		pool.warmupPrefabPool(prefab);

		GameObject first = pool.getInstance(prefab);
		Assert.Same(parent, first.transform.parent);
		GameObject second = pool.getInstance(prefab);
		Assert.NotSame(first, second);
		Assert.True(first.activeSelf && second.activeSelf);

		// Deactivating the instance is all it takes to free it for reuse.
		first.SetActive(false);
		Assert.Same(first, pool.getInstance(prefab));
		Assert.True(first.activeSelf);
	}
}
