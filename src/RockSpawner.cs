/*
 * Launches a copy of `rockPrefab` every `fireRate` seconds. Each rock appears 0.2 units above the
 * spawner and `offset` units toward the side the sprite faces: flipX means left. Each rock gets an
 * impulse of `launchForce` in that direction. nextFireTime starts at 0, so the first shot happens
 * on the first Update.
 */
using UnityEngine;

public class RockSpawner : MonoBehaviour
{
    public GameObject rockPrefab;
    public float fireRate = 1f;
    public float offset = 0.5f;
    public float launchForce = 10f;
    private float nextFireTime;
    private SpriteRenderer spriteRenderer;

    void Start()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
    }

    void Update()
    {
        if (Time.time >= nextFireTime)
        {
            Shoot();
            // The next time is counted from the current frame, so a late frame pushes every later
            // shot back rather than firing extra shots to catch up.
            nextFireTime = Time.time + fireRate;
        }
    }

    void Shoot()
    {
        Vector3 spawnPosition;
        // Taken at each shot, so rocks appear at the spawner wherever it has moved.
        Vector3 firePoint = transform.position + new Vector3(0f, 0.2f, 0f);

        if (spriteRenderer.flipX)
        {
            spawnPosition = firePoint - new Vector3(offset, 0f, 0f);
        }
        else
        {
            spawnPosition = firePoint + new Vector3(offset, 0f, 0f);
        }

        // The direction follows flipX at the moment of each shot, so flipping the sprite turns
        // later rocks around.
        Vector3 launchDirection = (spriteRenderer.flipX) ? Vector3.left : Vector3.right;

        GameObject rockInstance = Instantiate(rockPrefab, spawnPosition, Quaternion.identity);
        Rigidbody2D rb = rockInstance.GetComponent<Rigidbody2D>();

        if (rb != null)
        {
            rb.AddForce(launchDirection * launchForce, ForceMode2D.Impulse);
        }
    }
}
