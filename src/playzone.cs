/*
 * Moves any collider tagged Player that enters this trigger to a random map point from the scene's
 * pickupItemsSpawn.
 */
using UnityEngine;

[RequireComponent(typeof(Collider2D))]
public class playzone : MonoBehaviour
{
    private void OnTriggerEnter2D(Collider2D collision)
    {
        Debug.Log("obj inside");
        if(collision.tag == "Player")
        {
            collision.transform.position = FindObjectOfType<pickupItemsSpawn>().randomPointOnMap();
        }
    }
}
