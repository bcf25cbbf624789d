/*
 * Runs save-point activity only when the local player's object enters this trigger, ignoring other
 * players' copies.
 */
using UnityEngine;
using Mirror;

public class savePoint : MonoBehaviour
{
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.GetComponent<player>() != null && collision.GetComponent<player>().isLocalPlayer)
        {
            collision.GetComponent<player>().savePointActivity();
        }
    }
}
