using UnityEngine;

public class Bullet : MonoBehaviour
{
    public float speed = 10f;
    public float lifeTime = 3f;

    // Start is called before the first frame update
    void Start()
    {
        // Destruction is scheduled at spawn, so lifeTime caps flight even if nothing is hit.
        Destroy(gameObject, lifeTime);

        // Rigidbody2D를 사용하여 총알 발사 방향 설정
        Rigidbody2D rb = GetComponent<Rigidbody2D>();
        if (rb != null)
        {
            // Velocity is set once along the local right axis, so the spawn rotation fixes the
            // direction.
            rb.velocity = transform.right * speed;
        }
        else
        {
            Debug.LogWarning("Rigidbody2D component is missing on the bullet.");
        }
    }

    void OnTriggerEnter2D(Collider2D collision)
    {
        // "TileBlock" 태그를 가진 오브젝트와 충돌 시 총알 삭제
        if (collision.gameObject.tag == "TileBlock")
        {
            Destroy(gameObject);
        }
    }
}
