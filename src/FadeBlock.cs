using System.Collections;
using UnityEngine;

public class FadeBlock : MonoBehaviour
{
    public float fadeDuration = 2f;  // 블록이 사라지는 시간
    public float reappearDelay = 5f;  // 블록이 다시 나타나는 딜레이

    private SpriteRenderer spriteRenderer;
    private Collider2D collider2D;
    private Color originalColor;
    private bool isFading = false;

    void Start()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
        collider2D = GetComponent<Collider2D>();
        // Captured once, so the restore at the end brings back the original alpha too.
        originalColor = spriteRenderer.color;  // 원래 색상 저장
    }

    // 플레이어가 타일에 충돌하면 FadeOut 코루틴 시작
    void OnCollisionEnter2D(Collision2D collision)
    {
        // Only the first contact is checked. Its normal's y must be below -0.7, roughly within 45
        // degrees of straight down, so glancing hits don't start the fade.
        if (collision.collider.CompareTag("Player") && !isFading && collision.contacts[0].normal.y < -0.7f)
        {
            StartCoroutine(FadeOut());
        }
    }

    /// <summary>
    /// Also checked while contact stays, so a player still standing there when the block returns
    /// fades it again.
    /// </summary>
    void OnCollisionStay2D(Collision2D collision)
    {
        // 플레이어가 계속 밟고 서 있을 경우에도 발동
        if (collision.collider.CompareTag("Player") && !isFading && collision.contacts[0].normal.y < -0.7f)
        {
            StartCoroutine(FadeOut());
        }
    }

    public void TriggerFadeOut()
    {
        if (!isFading)
        {
            StartCoroutine(FadeOut());
        }
    }

    // 서서히 사라지는 코루틴
    IEnumerator FadeOut()
    {
        // Set before the first yield, so Enter and Stay in the same frame cannot start two fades.
        isFading = true;

        float elapsedTime = 0f;
        while (elapsedTime < fadeDuration)
        {
            elapsedTime += Time.deltaTime;
            // Fades from the original alpha. On the last frame elapsedTime can pass fadeDuration.
            // Lerp clamps, so alpha never goes below 0.
            float fadeAmount = Mathf.Lerp(originalColor.a, 0f, elapsedTime / fadeDuration);
            spriteRenderer.color = new Color(originalColor.r, originalColor.g, originalColor.b, fadeAmount);
            yield return null;
        }

        // 블록 투명화 및 충돌 비활성화
        spriteRenderer.color = new Color(originalColor.r, originalColor.g, originalColor.b, 0f);
        // With isTrigger on, the block stops blocking the player. Example: with the defaults it
        // comes back 2 + 5 = 7 seconds after the fade starts.
        collider2D.isTrigger = true;

        // 일정 시간 후 블록 다시 나타나게 하기
        yield return new WaitForSeconds(reappearDelay);
        spriteRenderer.color = originalColor;
        collider2D.isTrigger = false;
        isFading = false;
    }
}
