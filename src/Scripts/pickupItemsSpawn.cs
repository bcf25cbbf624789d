/*
 * On the server, tops up asteroids every frame: it counts pickupItem objects and spawns the
 * asteroid prefab at random points until that count reaches maxAsteroids.
 */
using System.Collections;
using Mirror;
using UnityEngine;

public class pickupItemsSpawn : NetworkBehaviour
{
	public GameObject asteroid;
	public float radius;
	public int curAsteroids;
	public int maxAsteroids;

	public override void OnStartServer()
	{
		base.OnStartServer();
		StartCoroutine(spawn());
	}

	IEnumerator spawn()
	{
		while (true)
		{
			curAsteroids = FindObjectsOfType<pickupItem>().Length;
			for (var i = curAsteroids; i < maxAsteroids; i++)
			{
				var p = randomPointOnMap();
				if (p != Vector2.zero)
				{
					NetworkServer.Spawn(Instantiate(asteroid, p, Quaternion.identity));
					curAsteroids++;
				}
			}
			yield return null;
		}
	}

	public Vector2 randomPointOnMap()
	{
		float x = Random.Range(-radius, radius);
		float y = Random.Range(-radius, radius);

		Vector2 generatedPos = new Vector2(x, y);

		// Points farther than radius minus 30 from the origin are returned as zero. With radius
		// 100, anything beyond 70 is rejected, and spawn skips that slot until a later frame.
		if(Vector2.Distance(Vector2.zero, generatedPos) > radius - 30)
		{
			return Vector2.zero;
		}

		return generatedPos;
	}

}
