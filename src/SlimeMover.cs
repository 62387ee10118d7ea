/*
 * Patrols back and forth between its starting x and `range` units to the right at `speed` units
 * per second. Two coroutines hand off to each other at each end, and flipX is set while moving
 * left. With a range of 0 or less, no coroutine starts and the slime stays still.
 */
using System.Collections;
using UnityEngine;

public class SlimeMover : MonoBehaviour
{
    public float range = 2f;
    public float speed = 2f;
    private SpriteRenderer spriteRenderer;
    private float startX;

    void Start()
    {
        startX = transform.position.x;
        spriteRenderer = GetComponent<SpriteRenderer>();

        if (range <= 0)
        {
            Debug.LogWarning($"Range is set to {range}. Slime will not move.");
            return;
        }

        StartCoroutine(MoveRight());
    }

    IEnumerator MoveRight()
    {
        float targetX = startX + range;
        // The last step can overshoot the target by up to speed times deltaTime. For example, at
        // speed 2 and a 0.02-second frame it can pass by 0.04, and the return leg starts from that
        // point.
        while (transform.position.x < targetX)
        {
            transform.position = new Vector3(transform.position.x + speed * Time.deltaTime, transform.position.y, transform.position.z);
            yield return null;
        }
        spriteRenderer.flipX = true;
        StartCoroutine(MoveLeft());
    }

    IEnumerator MoveLeft()
    {
        float targetX = startX;
        // The left leg aims at the original startX each time, so any overshoot does not build up
        // across trips.
        while (transform.position.x > targetX)
        {
            transform.position = new Vector3(transform.position.x - speed * Time.deltaTime, transform.position.y, transform.position.z);
            yield return null;
        }
        spriteRenderer.flipX = false;
        StartCoroutine(MoveRight());
    }
}
