/*
 * Moves back and forth on one axis like a simple patroller, but can switch to chasing a player
 * transform. StartChasingPlayer stops every coroutine and sets the flag that Update reads to fly
 * straight at the player at chaseSpeed. StopChasingPlayer makes the current position the new
 * patrol origin and restarts the patrol. Each patrol loop also checks the flag, so a leg stops
 * moving as soon as a chase begins.
 */
using System.Collections;
using UnityEngine;

public class FlyMover2 : MonoBehaviour
{
    public float range = 2f;
    public float speed = 1f;
    public float chaseSpeed = 3f;
    public bool isVertical;
    private float startX;
    private float startY;
    private SpriteRenderer spriteRenderer;
    private bool isChasingPlayer = false;
    private Transform player;

    void Start()
    {
        startX = transform.position.x;
        startY = transform.position.y;
        spriteRenderer = GetComponent<SpriteRenderer>();
        if (range <= 0)
        {
            Debug.LogWarning($"Range is set to {range}. Fly will not move.");
            return;
        }

        if (isVertical)
        {
            StartCoroutine(MoveUp());
        }
        else
        {
            StartCoroutine(MoveRight());
        }
    }

    public void StartChasingPlayer(Transform playerTransform)
    {
        isChasingPlayer = true;
        player = playerTransform;
        // Without this, a running leg would see the flag, leave its loop and start the next leg,
        // which would also end at once, chaining legs with no yield in between.
        StopAllCoroutines();
    }

    public void StopChasingPlayer()
    {
        isChasingPlayer = false;
        player = null;
        // Resetting the origin lets the patrol resume from wherever the chase left the fly, not
        // from its first start range.
        startX = transform.position.x;
        startY = transform.position.y;
        // Same guard as Start: a non-positive range leaves the fly still after a chase ends.
        if (range <= 0) return;
        if (isVertical)
        {
            StartCoroutine(MoveUp());
        }
        else
        {
            StartCoroutine(MoveRight());
        }
    }

    void Update()
    {
        if (isChasingPlayer && player != null)
        {
            // normalized makes a unit vector, so the speed is chaseSpeed at any distance; when the
            // fly sits exactly on the player the vector is zero, so it stops and keeps its flip.
            Vector3 direction = (player.position - transform.position).normalized;
            transform.position += direction * chaseSpeed * Time.deltaTime;

            if (direction.x > 0)
            {
                spriteRenderer.flipX = false;
            }
            else if (direction.x < 0)
            {
                spriteRenderer.flipX = true;
            }
        }
    }

    IEnumerator MoveRight()
    {
        float targetX = startX + range;
        while (!isChasingPlayer && transform.position.x < targetX)
        {
            transform.position = new Vector3(transform.position.x + speed * Time.deltaTime, transform.position.y, transform.position.z);
            spriteRenderer.flipX = false; // 오른쪽으로 이동할 때 flipX를 false로 설정
            yield return null;
        }
        StartCoroutine(MoveLeft());
    }

    IEnumerator MoveLeft()
    {
        float targetX = startX;
        while (!isChasingPlayer && transform.position.x > targetX)
        {
            transform.position = new Vector3(transform.position.x - speed * Time.deltaTime, transform.position.y, transform.position.z);
            spriteRenderer.flipX = true; // 왼쪽으로 이동할 때 flipX를 true로 설정
            yield return null;
        }
        StartCoroutine(MoveRight());
    }

    IEnumerator MoveUp()
    {
        float targetY = startY + range;
        while (!isChasingPlayer && transform.position.y < targetY)
        {
            transform.position = new Vector3(transform.position.x, transform.position.y + speed * Time.deltaTime, transform.position.z);
            yield return null;
        }
        StartCoroutine(MoveDown());
    }

    IEnumerator MoveDown()
    {
        float targetY = startY;
        while (!isChasingPlayer && transform.position.y > targetY)
        {
            transform.position = new Vector3(transform.position.x, transform.position.y - speed * Time.deltaTime, transform.position.z);
            yield return null;
        }
        StartCoroutine(MoveUp());
    }
}
