using System.Collections;
using UnityEngine;

/// <summary>
/// Ice area that lasts five seconds and freezes any bullet that enters it, also for five seconds.
/// </summary>
public class IceEffect : MonoBehaviour
{
    void Start()
    {
        Destroy(gameObject, 5f);
    }

    void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("Bullet"))
        {
            // 총알의 색을 파란색으로 변경
            SpriteRenderer spriteRenderer = collision.GetComponent<SpriteRenderer>();
            if (spriteRenderer != null)
            {
                spriteRenderer.color = Color.blue;
            }

            // 총알의 물리 운동을 멈추게 함
            Rigidbody2D rb = collision.GetComponent<Rigidbody2D>();
            if (rb != null)
            {
                // Turning off simulation freezes the bullet in place without destroying it.
                rb.simulated = false;
                // The coroutine runs on the bullet, so it outlives the ice object, which is
                // destroyed after five seconds.
                rb.GetComponent<MonoBehaviour>().StartCoroutine(ResumePhysicsAfterDelay(rb, 5f));
            }
        }
    }

    IEnumerator ResumePhysicsAfterDelay(Rigidbody2D rb, float delay)
    {
        yield return new WaitForSeconds(delay);
        // The null check covers a bullet destroyed while it was frozen.
        if (rb != null)
        {
            rb.simulated = true;
        }
    }
}
