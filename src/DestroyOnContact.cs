using UnityEngine;

public class DestroyOnContact : MonoBehaviour
{
    private IngameController ingameController; // IngameController 참조를 위한 변수 추가
    private bool isDestroyed = false; // 파괴 여부를 체크

    // Start is called before the first frame update
    void Start()
    {
        // IngameController 찾기
        ingameController = FindObjectOfType<IngameController>();
        if (ingameController == null)
        {
            Debug.LogError("IngameController를 찾을 수 없습니다.");
        }

        // Overrides the layer set on the object, so every enemy with this script ends up on
        // "killmob".
        gameObject.layer = LayerMask.NameToLayer("killmob"); 
    }

    // OnTriggerEnter2D로 충돌 감지
    void OnTriggerEnter2D(Collider2D other)
    {
        // 충돌 객체의 레이어가 LayerMask.NameToLayer("mobkillzone")의 계산결과와 같고, 몬스터가 이미 파괴된 상태가 아닐 경우에만 파괴
        if (other.gameObject.layer == LayerMask.NameToLayer("mobkillzone") && !isDestroyed)
        {
            Debug.Log("Collision detected with: " + other.name);
            // Destroy takes effect at end of frame. The flag stops a second trigger in the same
            // frame from counting the kill twice.
            isDestroyed = true; // 중복 파괴 방지
            Destroy(gameObject);

            // 몬스터가 파괴될 때 EnemyKillCount 증가
            if (ingameController != null)
            {
                // Still runs after the Destroy call, because the object lives until the frame
                // ends.
                ingameController.EnemyKillCount++;
            }
        }
    }
}
