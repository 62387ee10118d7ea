/*
 * Drives the player character. FixedUpdate adds distance travelled to IngameController, applies
 * clamped horizontal impulses, and re-checks any overlapped monster or bullet. Update reads item
 * keys, jump, the down-slam and pause. The trigger callbacks handle debuffs, pickups, stage clear
 * with saving, liquid, kill zones and the boss start. A hit goes first to the shield:
 * DeactivateShield gives two seconds of invincibility with no HP loss. Without a shield,
 * TakeDamage lowers HP and either calls Die or flashes for two seconds. The flags isInvincible,
 * shieldActive, isGrounded, jumpCount and currentTrigger are shared across these paths.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayerController : MonoBehaviour
{
    public float jumpForce = 8f;
    public float downForce = -16f;
    public float maxSpeed = 7f;
    public int maxHP = 3;

    /// <summary>
    /// Reset to maxHP in Start only when an IngameController is found; otherwise it keeps its
    /// inspector value.
    /// </summary>
    public int HP = 3;
    private Rigidbody2D prb;
    private SpriteRenderer spriteRenderer;
    private Animator animator;
    /// <summary>
    /// Reset to 0 by CheckGround and on entering liquid. Because a jump is allowed while it is
    /// below 1, the player can still jump once after walking off a ledge without jumping.
    /// </summary>
    private int jumpCount = 0;
    private bool isGrounded = false;
    private bool isInvincible = false;
    private bool isDead = false;
    private bool shieldActive = false;
    private bool isClear = false;
    private IngameController ingameController;
    private Vector3 lastPosition;
    private float downKeyCooldown = 0.5f;
    /// <summary>
    /// Starting at -1 with a 0.5 cooldown means the first down press works at any Time.time of -0.5
    /// or more, so it works immediately.
    /// </summary>
    private float lastDownKeyPressTime = -1f;
    public float raycastDistance = 1f;
    public AudioClip deathClip; // 죽음 사운드 클립 추가
    private bool isInLiquid = false;
    /// <summary>
    /// Holds the last collider entered and is cleared only when that same collider is exited.
    /// FixedUpdate uses it to keep applying monster and bullet damage for as long as the overlap
    /// lasts.
    /// </summary>
    private Collider2D currentTrigger;

    public void SetInvincible(bool value)
    {
        isInvincible = value;
    }

    void Start()
    {
        prb = GetComponent<Rigidbody2D>();
        spriteRenderer = GetComponent<SpriteRenderer>();
        animator = GetComponent<Animator>();

        GameObject ingameControllerObj = GameObject.FindWithTag("IngameController");

        if (ingameControllerObj != null)
        {
            ingameController = ingameControllerObj.GetComponent<IngameController>();
        }

        if (ingameController != null)
        {
            HP = maxHP;
            ingameController.SetHP(HP);
        }
        else
        {
            Debug.LogWarning("IngameController를 찾을 수 없습니다.");
        }

        lastPosition = transform.position;
    }

    void FixedUpdate()
    {
        if (isDead) return;

        // Measures straight-line distance per physics step, vertical motion included, so falls and
        // jumps add to the total as well.
        float distanceMoved = Vector3.Distance(lastPosition, transform.position);
        if (ingameController != null) ingameController.DistanceTraveled += distanceMoved;
        lastPosition = transform.position;

        float h = Input.GetAxis("Horizontal");

        // An impulse of size h is added every physics step, and the clamp below caps the result.
        // For example, with h = 1 the x velocity grows each step until it is cut back to maxSpeed
        // (7).
        prb.AddForce(Vector2.right * h, ForceMode2D.Impulse);

        if (prb.velocity.x > maxSpeed)
        {
            prb.velocity = new Vector2(maxSpeed, prb.velocity.y);
        }
        else if (prb.velocity.x < -maxSpeed)
        {
            prb.velocity = new Vector2(-maxSpeed, prb.velocity.y);
        }

        if (isInLiquid)
        {
            // Vertical velocity is scaled by 0.95 on every physics step while in liquid, so after
            // 10 steps about 60% of it remains.
            prb.velocity = new Vector2(prb.velocity.x, prb.velocity.y * 0.95f); // 액체에 진입했을 때 점프 속도 감소
        }

        if (Mathf.Abs(prb.velocity.x) < 0.3f)
        {
            animator.SetBool("isRun", false);
        }
        else
        {
            animator.SetBool("isRun", true);
        }

        // The raw axis has no smoothing, so facing flips as soon as the key is pressed. A zero
        // value leaves flipX unchanged, so the sprite keeps its last facing.
        float h2 = Input.GetAxisRaw("Horizontal");
        if (h2 != 0)
        {
            spriteRenderer.flipX = h2 < 0; // 좌측 이동 기준, 왼쪽 이동은 true, 오른쪽 이동은 false
        }

        // This per-step re-check is the only path for "Bullet" tags, which OnTriggerEnter2D does
        // not handle. TakeDamage and DeactivateShield both set isInvincible before their first
        // yield, so the hit cannot repeat until the two-second flash ends.
        if (currentTrigger != null)
        {
            if (currentTrigger.CompareTag("Monster") || currentTrigger.CompareTag("Bullet"))
            {
                if (!isInvincible)
                {
                    if (shieldActive)
                    {
                        // DeactivateShield also starts ActivateTemporaryInvincibility.
                        DeactivateShield();
                    }
                    else
                    {
                        StartCoroutine(TakeDamage());
                    }
                }
            }
        }

        // 바닥에 붙어 있는지 확인하여 isGrounded와 isJumping 애니메이션 설정
        CheckGround();
    }

    void Update()
    {
        if (isDead) return;

        // Keys 1 to 4 map to item slots 0 to 3. The else-if chain uses at most one item per frame.
        if (Input.GetKeyDown(KeyCode.Alpha1))
        {
            ingameController.UseItem(0);
        }
        else if (Input.GetKeyDown(KeyCode.Alpha2))
        {
            ingameController.UseItem(1);
        }
        else if (Input.GetKeyDown(KeyCode.Alpha3))
        {
            ingameController.UseItem(2);
        }
        else if (Input.GetKeyDown(KeyCode.Alpha4))
        {
            ingameController.UseItem(3);
        }

        // While in liquid, jumpCount is not incremented, so the player can jump repeatedly there.
        if (Input.GetButtonDown("Jump") && (isGrounded || isInLiquid || jumpCount < 1)) // 액체 구간이나 첫 번째 점프를 허용
        {
            if (ingameController != null) ingameController.PlayerJumpCount++;
            if (!isInLiquid)
            {
                jumpCount++;
            }
            // The vertical velocity is zeroed before the impulse, so every jump has the same
            // height whether the player was rising or falling.
            prb.velocity = new Vector2(prb.velocity.x, 0);
            prb.AddForce(Vector2.up * jumpForce, ForceMode2D.Impulse);
            animator.SetBool("isJumping", true);
            string jumpSound = Random.value > 0.5f ? "jump1" : "jump2";
            AudioManager.Instance.PlaySFX(jumpSound); // 점프 사운드 재생
        }

        // When the axis is near rest (below 0.1), horizontal velocity is cut to zero, so the
        // player stops at once instead of sliding.
        if (Mathf.Abs(Input.GetAxis("Horizontal")) < 0.1f)
        {
            prb.velocity = new Vector2(0f, prb.velocity.y);
        }

        // GetKey fires while the key is held, so the slam repeats every 0.5 seconds. Because
        // downForce is -16, the upward impulse actually pushes the player down from a standstill.
        if (Input.GetKey(KeyCode.S) || Input.GetKey(KeyCode.DownArrow))
        {
            if (Time.time >= lastDownKeyPressTime + downKeyCooldown)
            {
                prb.velocity = new Vector2(0f, prb.velocity.y);
                prb.velocity = new Vector2(0f, 0f);
                prb.AddForce(Vector2.up * downForce, ForceMode2D.Impulse);
                lastDownKeyPressTime = Time.time;
                string jumpSound = Random.value > 0.5f ? "jump1" : "jump2";
                AudioManager.Instance.PlaySFX(jumpSound); // 점프 사운드 재생
            }
        }

        // isClear stops the pause toggle from working once the clear popup has opened.
        if (Input.GetKeyDown(KeyCode.Escape) && isClear == false)
        {
            ingameController.TogglePause();
        }
    }

    void Die()
    {
        AudioManager.Instance.PlaySFX("dead");
        // A timeScale of 0 also freezes physics and any flash coroutine that is waiting on
        // WaitForSeconds.
        Time.timeScale = 0;
        isDead = true;
        ingameController.RestartPopupOpen();
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag("debuff1"))
        {
            AudioManager.Instance.PlaySFX("skul");
            // Each "debuff1" turns the player a further 90 degrees around z. "debuff2" restores
            // the upright rotation.
            transform.Rotate(0, 0, 90);
            Destroy(other.gameObject);

            if (ingameController != null)
            {
                ingameController.UsedSkul++;
            }
        }
        else if (other.CompareTag("debuff2"))
        {
            AudioManager.Instance.PlaySFX("skul");
            transform.rotation = Quaternion.identity;
            Destroy(other.gameObject);

            if (ingameController != null)
            {
                ingameController.UsedSkul++;
            }
        }
        else if (other.CompareTag("item"))
        {
            string itemName = other.gameObject.name;
            // The id comes from the fifth character of the object's name. For example,
            // "Item3(Clone)" gives 3. The pickup is destroyed only if AddItem accepts it, so a
            // refused item stays in the scene.
            int itemId = ExtractItemNumber(itemName);

            if (itemId != -1)
            {
                if (ingameController != null)
                {
                    if (ingameController.AddItem(itemId))
                    {
                        AudioManager.Instance.PlaySFX("item1");
                        Destroy(other.gameObject);
                    }
                }
            }
        }
        else if (other.gameObject.CompareTag("Finish"))
        {
            isClear = true;
            AudioManager.Instance.PlaySFX("clear");

            GameManager gameManager = GameManager.Instance;
            // activeSaveSlot is 1-based, while the save key is not. For example, active slot 1
            // reads and writes slot 0.
            int slot = gameManager.activeSaveSlot - 1;
            // The stored level is only ever raised, and the save is written only when the current
            // stage is beyond it.
            if (gameManager.playerLevel < gameManager.currentStage)
            {
                gameManager.playerLevel = gameManager.currentStage;
                PlayerData loadedData = SaveManager.Load(slot);

                if (loadedData != null)
                {
                    loadedData.Level = gameManager.playerLevel;
                    SaveManager.Save(slot, loadedData);
                    Debug.Log("Data saved successfully.");
                }
                else
                {
                    Debug.LogError("Failed to load data from slot " + slot);
                }
            }

            Time.timeScale = 0f;
            ingameController.GameClearPopupOpen();
        }
        else if (other.CompareTag("Liquid"))
        {
            isInLiquid = true;
            jumpCount = 0;
        }
        else if (other.CompareTag("killzone"))
        {
            Die();
        }
        else if (other.CompareTag("Monster"))
        {
            if (!isInvincible)
            {
                if (shieldActive)
                {
                    DeactivateShield();
                }
                else
                {
                    StartCoroutine(TakeDamage());
                }
            }
        }
        else if (other.CompareTag("BossPoint"))
        {
            BossController.Instance.GameStart();
        }

        // Set for every collider entered, whatever its tag, so it may point at an object that was
        // just destroyed above.
        currentTrigger = other;
    }

    void OnTriggerExit2D(Collider2D other)
    {
        if (other.CompareTag("Liquid"))
        {
            isInLiquid = false;
        }

        // Leaving some other collider does not clear the tracked one.
        if (currentTrigger == other)
        {
            currentTrigger = null;
        }
    }

    void SetOutlineColor(Color newColor)
    {
        spriteRenderer.material.SetColor("_Color", newColor);
    }

    IEnumerator TakeDamage()
    {
        AudioManager.Instance.PlaySFX("damage");
        isInvincible = true;
        // The pre-decrement passes the new value to SetHP. For example, HP 3 becomes 2 and 2 is
        // shown.
        ingameController.SetHP(--HP);
        ingameController.DamageTaken++;

        if (HP <= 0)
        {
            Die();
        }
        else
        {
            float elapsed = 0f;
            bool toggle = false;
            // Ten passes of 0.2 seconds alternate red, white, red and so on, and the sprite is set
            // back to white at the end.
            while (elapsed < 2f) // 2초 동안 반짝임
            {
                SetOutlineColor(toggle ? Color.red : Color.white);
                toggle = !toggle;
                yield return new WaitForSeconds(0.2f);
                elapsed += 0.2f;
            }
            SetOutlineColor(Color.white);
            isInvincible = false;
        }
    }

    IEnumerator ActivateTemporaryInvincibility()
    {
        AudioManager.Instance.PlaySFX("damage");
        isInvincible = true;

        float elapsed = 0f;
        bool toggle = false;
        while (elapsed < 2f) // 2초 동안 반짝임
        {
            SetOutlineColor(toggle ? Color.red : Color.white);
            toggle = !toggle;
            yield return new WaitForSeconds(0.2f);
            elapsed += 0.2f;
        }
        SetOutlineColor(Color.white);
        isInvincible = false;
    }

    /// <summary>
    /// Returns only a single digit from 0 to 9. Names shorter than five characters, or with a
    /// non-digit at index 4, give -1.
    /// </summary>
    int ExtractItemNumber(string itemName)
    {
        if (itemName.Length >= 5)
        {
            char itemNumberChar = itemName[4];
            if (char.IsDigit(itemNumberChar) && int.TryParse(itemNumberChar.ToString(), out int itemNumber))
            {
                return itemNumber;
            }
        }
        return -1;
    }

    public void ActivateShield()
    {
        shieldActive = true;
    }

    public void DeactivateShield()
    {
        shieldActive = false;
        Transform shieldParticleObj = transform.Find("ShieldParticle");
        if (shieldParticleObj != null)
        {
            shieldParticleObj.gameObject.SetActive(false);
        }

        // A hit absorbed by the shield still plays the damage sound and grants the same two-second
        // flash and invincibility, but costs no HP.
        StartCoroutine(ActivateTemporaryInvincibility());
    }

    void CheckGround()
    {
        // Three rays, 0.3 apart and hitting only the "TileMapGround" layer, are cast so that
        // standing with either edge on a tile still counts as grounded.
        RaycastHit2D hitCenter = Physics2D.Raycast(transform.position, Vector2.down, raycastDistance, LayerMask.GetMask("TileMapGround"));
        RaycastHit2D hitLeft = Physics2D.Raycast(new Vector2(transform.position.x - 0.3f, transform.position.y), Vector2.down, raycastDistance, LayerMask.GetMask("TileMapGround"));
        RaycastHit2D hitRight = Physics2D.Raycast(new Vector2(transform.position.x + 0.3f, transform.position.y), Vector2.down, raycastDistance, LayerMask.GetMask("TileMapGround"));

        if (hitCenter.collider != null || hitLeft.collider != null || hitRight.collider != null)
        {
            isGrounded = true;
            jumpCount = 0;
            animator.SetBool("isJumping", false);
        }
        else
        {
            isGrounded = false;
            animator.SetBool("isJumping", true);
        }
    }
}
