using UnityEngine;

/// <summary>
/// Fires one bullet every fireRate seconds, straight up or down, spread by a random tilt.
/// </summary>
public class FixedMonster2 : MonoBehaviour
{
    public GameObject bulletPrefab; // 발사할 Prefab
    public float fireRate = 1f; // 발사 속도
    public float offset = 0.5f; // 발사 위치의 y축 오프셋
    public float angleRange = 45f; // 랜덤 각도의 범위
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
        // For example, with angleRange 45 the tilt is anywhere from -45 to 45 degrees around the
        // firing axis.
        float randomAngle = Random.Range(-angleRange, angleRange); // 랜덤 각도 생성

        // SpriteRenderer의 flipY 값을 확인하여 발사 위치와 방향을 조정
        if (spriteRenderer.flipY)
        {
            spawnPosition = firePoint - new Vector3(0, offset, 0);
            // flipY sends the shot downward, so 180 degrees is added before the random tilt is
            // applied.
            Instantiate(bulletPrefab, spawnPosition, Quaternion.Euler(0, 0, 180 + randomAngle)); // 180도 추가하고 랜덤 각도 부여
        }
        else
        {
            spawnPosition = firePoint + new Vector3(0, offset, 0);
            Instantiate(bulletPrefab, spawnPosition, Quaternion.Euler(0, 0, randomAngle)); // 랜덤 각도 부여
        }
    }
}
