/*
 * Moves the block back and forth along one axis, from its scene position to range units right or
 * up and back. Each leg is a coroutine that starts the opposite leg when it ends, so only one runs
 * at a time and the cycle keeps repeating.
 */
using UnityEngine;
using System.Collections;

public class BlockMover : MonoBehaviour
{
    public float range = 2f;
    public float speed = 2f;
    public bool isVertical;

    /// <summary>
    /// Both start coordinates are read once in Start. Each leg's end is measured from them, not
    /// from where the previous leg stopped.
    /// </summary>
    private float startX;
    private float startY;

    void Start()
    {
        startX = transform.position.x;
        startY = transform.position.y;

        // With a range of 0 or less no coroutine starts, so the block stays put.
        if (range <= 0)
        {
            Debug.LogWarning($"Range is set to {range}. Block will not move.");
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

        // The loop exits on the first frame past the target, so the block can overshoot by up to
        // speed × deltaTime. With range 2 and speed 2, each leg lasts about one second.
        while (transform.position.x < targetX)
        {
            transform.position = new Vector3(transform.position.x + speed * Time.deltaTime, transform.position.y, transform.position.z);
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
