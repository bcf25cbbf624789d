/*
 * Implements a networked destructible object. damage lowers synced health and makes the shooter's
 * player focus it. A hit that reaches zero instead gives the reward to that player, spawns an
 * explosion and destroys the object.
 */
using Mirror;
using UnityEngine;

public class pickupItem : NetworkBehaviour
{
	[SyncVar]
	public float health;

	[SyncVar]
	public string reward;
	[SyncVar]
	public string hasReward;

	public GameObject explosionAnim;

	public void damage(float amnt, bullet b)
	{
		player playerGOPlayer = b.playerGO.GetComponent<player>();
		// A hit equal to the remaining health is lethal: health 10 with amnt 10 takes the else
		// branch.
		if (health - amnt > 0)
		{
			health -= amnt;
			if (playerGOPlayer == null)
			{
				return;
			}
			playerGOPlayer.RpcFocusAsteroid(this.gameObject);
		}
		else
		{
			playerGOPlayer._addAsteroid(hasReward, reward);
			NetworkServer.Spawn(Instantiate(explosionAnim, transform.position, Quaternion.identity));
			NetworkServer.Destroy(this.gameObject);
		}
	}



}
