/*
 * Moves the object back and forth along one axis, between its start position and start plus range,
 * at speed units per second. Start records the start coordinates and launches one coroutine. Each
 * leg moves a little per frame until it reaches or passes its target, then starts the opposite leg
 * as a new coroutine, so the cycle repeats for as long as the object lives. Horizontal legs flip
 * the sprite to face the way it moves; vertical legs leave it alone.
 */
using System.Collections;
using UnityEngine;

public class FlyMover : MonoBehaviour
{
    public float range = 2f;
    public float speed = 2f;
    public bool isVertical;
    private float startX;
    private float startY;
    private SpriteRenderer spriteRenderer;

    void Start()
    {
        startX = transform.position.x;
        startY = transform.position.y;
        spriteRenderer = GetComponent<SpriteRenderer>();
        // With range 0 no loop body would run, so the legs would keep starting each other without
        // ever yielding; a non-positive range therefore starts nothing and the object stays still.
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

    IEnumerator MoveRight()
    {
        float targetX = startX + range;
        // The last step can overshoot targetX by up to one frame's movement; MoveLeft still heads
        // back to startX.
        while (transform.position.x < targetX)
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
        while (transform.position.x > targetX)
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
        while (transform.position.y < targetY)
        {
            transform.position = new Vector3(transform.position.x, transform.position.y + speed * Time.deltaTime, transform.position.z);
            yield return null;
        }
        StartCoroutine(MoveDown());
    }

    IEnumerator MoveDown()
    {
        float targetY = startY;
        while (transform.position.y > targetY)
        {
            transform.position = new Vector3(transform.position.x, transform.position.y - speed * Time.deltaTime, transform.position.z);
            yield return null;
        }
        StartCoroutine(MoveUp());
    }
}
