/*
 * Makes a sprite wander around the point where it started. Each frame it moves toward a random
 * point within radius of that spot, turns the sprite to face its horizontal travel, and picks a
 * new point once it is within 0.1 units of the target.
 */
using UnityEngine;

public class Fish : MonoBehaviour
{
    public float radius = 5f;
    public float speed = 2f;
    private Vector3 spawnPoint;
    private Vector3 destination;
    private SpriteRenderer spriteRenderer;

    void Start()
    {
        spawnPoint = transform.position;
        spriteRenderer = GetComponent<SpriteRenderer>();
        PickNewDestination();
    }

    void Update()
    {
        MoveTowardsDestination();
    }

    void MoveTowardsDestination()
    {
        transform.position = Vector3.MoveTowards(transform.position, destination, speed * Time.deltaTime);

        // SpriteRenderer의 flipX를 이용하여 방향 전환
        if (destination.x > transform.position.x)
        {
            spriteRenderer.flipX = true;
        }
        else if (destination.x < transform.position.x)
        {
            spriteRenderer.flipX = false;
        }

        if (Vector3.Distance(transform.position, destination) < 0.1f)
        {
            PickNewDestination();
        }
    }

    void PickNewDestination()
    {
        // insideUnitCircle returns a vector of length up to 1, so with radius 5 every target lies
        // within 5 units of spawnPoint, and z stays at the spawn's z.
        Vector2 randomPoint = Random.insideUnitCircle * radius;
        destination = spawnPoint + new Vector3(randomPoint.x, randomPoint.y, 0);
    }
}
