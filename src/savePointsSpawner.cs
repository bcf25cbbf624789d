/*
 * Runs on the server only, regenerating networked save points on a cycle: each round destroys
 * every existing savePoint, then spawns maxPoints new ones at random spots inside a circle of
 * radius around the origin. The loop lives in a coroutine started by OnStartServer, and
 * randomPointOnMap signals a rejected candidate by returning Vector2.zero.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Mirror;

public class savePointsSpawner : NetworkBehaviour
{
    public GameObject savePointPrefab;
    /// <summary>
    /// Seconds to wait after a full round of spawning before clearing and respawning.
    /// </summary>
    public float spawnTimer;
    public float radius;
    public float t;
    public int maxPoints;

    public override void OnStartServer()
    {
        base.OnStartServer();
        StartCoroutine(spawn());
    }

    private void Start()
    {
    }

    private void Update()
    {
    }

    IEnumerator spawn()
    {
        while (true)
        {
            foreach (var point in FindObjectsOfType<savePoint>())
            {
                Destroy(point.gameObject);
            }

            var positions = new List<Vector2>();

            for (var i = 0; i < maxPoints; i++)
            {
                var p = randomPointOnMap();
                while(p == Vector2.zero)
                {
                    p = randomPointOnMap();
                    yield return new WaitForSeconds(0.1f);
                }

                if (i != 0)
                {
                    // Spacing is checked only against the previous point, so non-adjacent points
                    // may still sit close together.
                    while(Vector2.Distance(p, positions[i-1]) < radius / 2.0f)
                    {
                        p = randomPointOnMap();
                        while (p == Vector2.zero)
                        {
                            p = randomPointOnMap();
                            yield return new WaitForSeconds(0.1f);
                        }
                        yield return new WaitForSeconds(0.1f);
                    }
                }

                positions.Add(p);

                NetworkServer.Spawn(Instantiate(savePointPrefab, p, Quaternion.identity));
            }

            yield return new WaitForSeconds(spawnTimer);
        }
    }

    public Vector2 randomPointOnMap()
    {
        var x = Random.Range(-radius, radius);
        var y = Random.Range(-radius, radius);

        var p = new Vector2(x, y);

        // With radius 100, candidates farther than 70 from the origin are rejected, keeping a
        // 30-unit margin.
        if(Vector2.Distance(Vector3.zero, p) > radius - 30.0f)
        {
            return Vector2.zero;
        }

        return p;
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere(Vector3.zero, radius);
    }
}
