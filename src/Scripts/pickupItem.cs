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
		player playerGODamage = b.playerGO.GetComponent<player>();
		if (health - amnt > 0)
		{
			health -= amnt;
			if (playerGODamage == null)
			{
				return;
			}
			playerGODamage.RpcFocusAsteroid(this.gameObject);
		}
		else
		{
			playerGODamage._addAsteroid(hasReward, reward);
			NetworkServer.Spawn(Instantiate(explosionAnim, transform.position, Quaternion.identity));
			NetworkServer.Destroy(this.gameObject);
		}
	}



}
