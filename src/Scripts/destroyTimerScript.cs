/*
 * Counts timeToDestroy down each frame, then destroys its object at zero or below.
 */
using UnityEngine;

public class destroyTimerScript : MonoBehaviour
{
	public float timeToDestroy;

	void Update()
	{
		if(timeToDestroy > 0)
		{
			timeToDestroy -= Time.deltaTime;
		}
		else
		{
			Destroy(this.gameObject);
		}
	}
}
