using UnityEngine;

/// <summary>
/// Fires one bullet every fireRate seconds, sideways in whichever direction the sprite faces.
/// </summary>
public class FixedMonster : MonoBehaviour
{
    public GameObject bulletPrefab; // 발사할 Prefab
    public float fireRate = 1f; // 발사 속도
    public float offset = 0.5f; // 발사 위치의 x축 오프셋
    /// <summary>
    /// Starts at zero, so the first shot is fired on the first frame.
    /// </summary>
    private float nextFireTime;
    private SpriteRenderer spriteRenderer; // SpriteRenderer 컴포넌트
    private Vector3 firePoint; // 발사 위치

    void Start()
    {
        // SpriteRenderer 컴포넌트 가져오기
        spriteRenderer = GetComponent<SpriteRenderer>();

        // 발사 위치 초기화
        firePoint = transform.position + new Vector3(0, 0.2f, 0);
    }

    void Update()
    {
        // 주기마다 탄환 발사
        if (Time.time >= nextFireTime)
        {
            Shoot();
            nextFireTime = Time.time + fireRate; // 다음 발사 시간 설정
        }
    }

    void Shoot()
    {
        Vector3 spawnPosition;
        // SpriteRenderer의 flipX 값을 확인하여 발사 위치를 조정
        if (spriteRenderer.flipX)
        {
            spawnPosition = firePoint - new Vector3(offset, 0, 0);
            // A 180 degree Y rotation mirrors the bullet so that it faces left.
            Instantiate(bulletPrefab, spawnPosition, Quaternion.Euler(0, 180, 0));
        }
        else
        {
            spawnPosition = firePoint + new Vector3(offset, 0, 0);
            Instantiate(bulletPrefab, spawnPosition, Quaternion.identity);
        }
    }
}
