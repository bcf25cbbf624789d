/*
 * Flies a projectile forward each frame and removes it after lifeTime seconds. It is tinted yellow
 * when the firing player is the local player or when it is flagged local, and red otherwise. On
 * trigger contact, a local copy removes itself at once. The server damages asteroids or reports
 * player hits through the shooter's player, then despawns the bullet on the network.
 */
using Mirror;
using UnityEngine;

public class bullet : NetworkBehaviour
{
	[SyncVar]
	public GameObject playerGO;
	public float speed;
	public float lifeTime = 1f;
	public int damageAmnt;
	float timer;

	public bool local = false;

	// Start is called before the first frame update
	void Start()
	{
		GetComponent<SpriteRenderer>().color = Color.red;

		if (playerGO.GetComponent<player>().isLocalPlayer)
		{
			GetComponent<SpriteRenderer>().color = Color.yellow;

		}

		if (local)
		{
			GetComponent<SpriteRenderer>().color = Color.yellow;

		}
	}

	// Update is called once per frame
	void Update()
	{
		transform.position += transform.up * speed * Time.deltaTime;

		// The timer adds up frame time; with lifeTime 1 at 60 fps, the bullet ends after about 60
		// frames.
		if (timer < lifeTime)
		{
			timer += Time.deltaTime;
		}
		else
		{
			if (isServer)
				destroy();
			Destroy(gameObject);
		}
	}

	private void OnTriggerEnter2D(Collider2D collision)
	{
		player playerGOPlayer = playerGO.GetComponent<player>();

		if (local)
		{
			if (collision.tag == "asteroid")
			{
				Debug.Log("destroy");
				Destroy(this.gameObject);
			}
			else if (collision.tag == "Player" && collision.GetComponent<player>() != null && collision.GetComponent<player>() != playerGOPlayer)
			{
				Debug.Log("destroy");
				Destroy(this.gameObject);
			}
		}

		if (!isServer)
		{
			return;
		}
		if (playerGOPlayer == null)
		{
			return;
		}

		if (collision.tag == "asteroid")
		{
			if (collision.GetComponent<pickupItem>() != null)
			{
				collision.GetComponent<pickupItem>().damage(damageAmnt, this);
			}
			destroy();
		}
		else if (collision.tag == "Player")
		{
			// Hits on the shooter's own player are ignored, so the bullet passes through it.
			if (collision.GetComponent<player>() != null && collision.GetComponent<player>() != playerGOPlayer)
			{

				playerGOPlayer.callAttackPlayer(playerGOPlayer.gameObject, collision.gameObject, damageAmnt);
				playerGOPlayer.RpcFocusEnemy(collision.gameObject);
				destroy();
			}
		}
	}
	private void destroy()
	{
		NetworkServer.Destroy(this.gameObject);
	}
}
