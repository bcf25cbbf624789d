/*
 * Keeps the camera over the local player after each frame's movement, searching for that player
 * while no target is set and sitting 10 units back on z.
 */
using UnityEngine;

public class cameraFollow : MonoBehaviour
{
	public Transform target;
	public float smooth;

    // Update is called once per frame
    void LateUpdate()
    {
        if(target == null)
		{
            foreach (player p in FindObjectsOfType<player>())
			{
                if (p.isLocalPlayer)
                {
                    target = p.transform;
                }
            }
			return;
		}

        transform.position = target.position + new Vector3(0, 0, -10);
    }
}
