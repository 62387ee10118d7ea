using UnityEngine;

public class Bullet2 : MonoBehaviour
{
    public float speed = 10f;
    public float lifeTime = 3f;

    // Start is called before the first frame update
    void Start()
    {
        Destroy(gameObject, lifeTime);

        // Rigidbody2D를 사용하여 총알 발사 방향 설정
        Rigidbody2D rb = GetComponent<Rigidbody2D>();
        if (rb != null)
        {
            // Launched along local up, unlike Bullet, which uses local right.
            Vector2 direction = transform.up;
            rb.velocity = direction * speed;
        }
        else
        {
            Debug.LogWarning("Rigidbody2D component is missing on the bullet.");
        }
    }

    void Update()
    {
        // 총알이 이동하는 방향으로 회전시키기
        Rigidbody2D rb = GetComponent<Rigidbody2D>();
        if (rb != null)
        {
            // 현재 이동 방향이 존재한다면, 해당 방향을 기준으로 회전
            if (rb.velocity.sqrMagnitude > 0.01f)
            {
                // The angle, less 90 degrees, turns the local up axis, along which the shot was
                // launched, toward the velocity.
                float angle = Mathf.Atan2(rb.velocity.y, rb.velocity.x) * Mathf.Rad2Deg - 90f; // 각도 계산
                Quaternion targetRotation = Quaternion.Euler(new Vector3(0, 0, angle));  // 회전 목표 설정

                // 부드럽게 회전하기 위해 Lerp 사용
                transform.rotation = Quaternion.Lerp(transform.rotation, targetRotation, Time.deltaTime * 5); // 5는 회전 속도를 조절하는 값
            }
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
