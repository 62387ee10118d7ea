/*
 * A projectile that flies along its local right axis at `speed` and removes itself after
 * `lifeTime` seconds. When it touches an object tagged "TileBlock", it teleports the object tagged
 * "Player" to its own position, spawns `particle7Prefab` there, and destroys itself. The player is
 * looked up once in Start, so the projectile does nothing to a player spawned after it.
 */
using UnityEngine;

public class Item7 : MonoBehaviour
{
    public float speed = 10f;
    public float lifeTime = 3f;
    public GameObject particle7Prefab;

    private GameObject player;

    void Start()
    {
        Destroy(gameObject, lifeTime);
        Rigidbody2D rb2d = GetComponent<Rigidbody2D>();
        if (rb2d != null)
        {
            // transform.right follows the spawn rotation, so a projectile rotated 180 degrees
            // travels left at the same speed.
            rb2d.velocity = transform.right * speed;
        }
        else
        {
            Debug.LogWarning("Rigidbody2D component is missing on the bullet.");
        }

        player = GameObject.FindGameObjectWithTag("Player");

        if (player == null)
        {
            Debug.LogWarning("Player object with tag 'Player' not found.");
        }
    }

    void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.tag == "TileBlock")
        {
            if (player != null)
            {
                // The player takes the projectile's position at the moment of contact, which is
                // the spot where the particle effect also appears.
                player.transform.position = transform.position;
            }

            if (particle7Prefab != null)
            {
                Instantiate(particle7Prefab, transform.position, Quaternion.identity);
            }
            else
            {
                Debug.LogWarning("Particle7 Prefab is not assigned.");
            }

            Destroy(gameObject);
        }
    }
}
