/*
 * Runs the in-game HUD and stage bookkeeping for one player object. It shows the player's HP as
 * heart objects, keeps a four-slot item inventory drawn as coloured images, and applies an item's
 * effect when a slot is used. Public properties let other components read and set the stage
 * counters, and Update keeps the elapsed stage time current. When the clear popup opens,
 * CheckAchievements tests those counters against per-stage thresholds and writes any newly earned
 * marks to the active save slot. It also pauses the game through Time.timeScale and opens the
 * restart popup.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class IngameController : MonoBehaviour
{
    public GameObject player;

    public GameObject[] hearts; // 하트 미리보기
    public Color defaultColor = Color.white;

    /// <summary>
    /// Each slot holds an item number, with 0 meaning empty; the size comes from the MaxItems
    /// constant declared below.
    /// </summary>
    private int[] items = new int[MaxItems];

    // 필요한 변수들
    private int maxHP;
    /// <summary>
    /// Copy of the player's HP used to draw the hearts; SetHP and UseItem8 keep it within 0 to
    /// maxHP.
    /// </summary>
    private int currentHP;

    public Image[] itemImages;
    /// <summary>
    /// Indexed by item number, so item n shows itemColors[n]; for example item 2 shows red. Index 0
    /// matches the empty marker, and every item number passed to AddItem must be a valid index
    /// here.
    /// </summary>
    public Color[] itemColors = new Color[]
    {
        Color.white,
        Color.white,
        Color.red,
        new Color(1f, 0.5f, 0f),
        Color.yellow,
        Color.green,
        Color.blue,
        new Color(0.5f, 0f, 0.5f),
        Color.black
    };

    // 팝업 오브젝트
    public GameObject restartPopup;
    public GameObject pauseMenu;
    public GameObject clearPopup;

    // 아이템 사용 파티클
    public GameObject[] particleSystemPrefabs;

    // 실행 중인 파티클 인스턴스
    private GameObject[] activeParticleSystems;

    // Prefabs 추가
    public GameObject rockPrefab;
    public GameObject icePrefab;
    public GameObject item7Prefab;
    public GameObject killZonePrefab;

    // 플레이어 컨트롤러 참조
    private PlayerController playerController;

    /// <summary>
    /// Changed only by TogglePause; while it is true, Update stops refreshing stageClearTime.
    /// </summary>
    private bool isPaused = false;

    // 업적 달성 여부
    private int playerJumpCount = 0;
    private double distanceTraveled = 0;
    /// <summary>
    /// Seconds since Start, recomputed from startTime each frame instead of added up frame by
    /// frame.
    /// </summary>
    private float stageClearTime = 0;
    private int damageTaken = 0;
    private int itemUseCount = 0;
    private int useItem1Count = 0;
    private int useItem2Count = 0;
    private int enemyKillCount = 0;
    private int blockCreateCount = 0;
    private int usedShieldItem = 0;
    private int usedDashItem = 0;
    private int freezeItemCount = 0;
    private int usedTeleportItem = 0;
    private int usedHealthItem = 0;
    private int healthRecovered = 0;
    private int usedSkul = 0;

    private float startTime; // 시작 시간 기록
    private bool gameRunning = false;

    private const int MaxItems = 4; // 아이템 슬롯 크기

    void Start()
    {
        // player must be assigned before Start runs, because GetComponent is called on it before
        // any null check.
        playerController = player.GetComponent<PlayerController>();
        if (playerController == null)
        {
            Debug.LogError("PlayerController를 찾을 수 없습니다.");
        }
        if (playerController != null)
        {
            // maxHP is read once here; UpdateHearts indexes hearts up to maxHP minus 1, so hearts
            // needs at least maxHP entries.
            maxHP = playerController.maxHP;
            currentHP = playerController.HP;
            UpdateHearts();
        }

        // Every counter starts at zero for each stage load, so the achievement checks see only
        // this run.
        playerJumpCount = 0;
        distanceTraveled = 0;
        stageClearTime = 0;
        damageTaken = 0;
        itemUseCount = 0;
        useItem1Count = 0;
        useItem2Count = 0;
        enemyKillCount = 0;
        blockCreateCount = 0;
        usedShieldItem = 0;
        usedDashItem = 0;
        freezeItemCount = 0;
        usedTeleportItem = 0;
        usedHealthItem = 0;
        healthRecovered = 0;
        usedSkul = 0;

        // Start of the stage timer that Update measures against.
        startTime = Time.time;
        gameRunning = true;

        // 아이템 슬롯 초기화
        for (int i = 0; i < MaxItems; i++)
        {
            // 0 is the empty marker that AddItem searches for and UseItem rejects.
            items[i] = 0; // 슬롯을 비어있는 상태로 초기화
        }

        // 실행 중인 파티클 인스턴스 배열 초기화
        activeParticleSystems = new GameObject[particleSystemPrefabs.Length];
    }

    void Update()
    {
        if (gameRunning && !isPaused)
        {
            // Example: Start at Time.time 3.0 and now 95.5 gives a stage time of 92.5 seconds.
            stageClearTime = Time.time - startTime;
        }
    }

    public void SetHP(int newHP)
    {
        // With maxHP 5, a newHP of 7 becomes 5 and -2 becomes 0.
        currentHP = Mathf.Clamp(newHP, 0, maxHP); // 체력 범위 제한
        UpdateHearts();
    }

    private void UpdateHearts()
    {
        // 모든 하트 활성화
        for (int i = 0; i < maxHP; i++)
        {
            // First shows all maxHP hearts, then the second loop hides them from the end.
            hearts[i].SetActive(true);
        }

        // 잃은 체력 만큼 하트 비활성화
        for (int i = 0; i < (maxHP - currentHP); i++)
        {
            // With maxHP 5 and currentHP 3, this hides indices 4 and 3 and leaves 0 to 2 visible.
            hearts[(maxHP - 1) - i].SetActive(false);
        }
    }

    // 아이템 추가 함수
    public bool AddItem(int newItem)
    {
        // Fills the lowest empty slot first: with slots [3,0,5,0], AddItem(6) goes into slot 1.
        for (int i = 0; i < MaxItems; i++)
        {
            if (items[i] == 0)
            {
                items[i] = newItem;
                itemImages[i].enabled = true;
                itemImages[i].color = itemColors[newItem]; // 아이템별 색상을 UI에 적용
                return true;
            }
        }
        // Returns false when all four slots are taken, so the caller knows the item was not
        // stored.
        return false; // 인벤토리가 가득 찬 경우 false 반환
    }


    // 아이템 사용 구현
    public void UseItem(int slot)
    {
        // Slots out of range or empty only log a message. Any other number outside 1 to 8 runs no
        // effect but still clears the slot and counts as a use.
        if (slot >= 0 && slot < MaxItems && items[slot] != 0)
        {
            Debug.Log($"아이템 사용: 슬롯 {slot + 1}, 아이템 번호 {items[slot]}");

            // Played for every valid use, before the item's own effect runs.
            AudioManager.Instance.PlaySFX("item2");
            switch (items[slot])
            {
                case 1:
                    UseItem1();
                    break;
                case 2:
                    UseItem2();
                    break;
                case 3:
                    UseItem3();
                    break;
                case 4:
                    UseItem4();
                    break;
                case 5:
                    // The dash runs over several physics steps, so it starts as a coroutine; the
                    // slot below is cleared at once, before the dash ends.
                    StartCoroutine(UseItem5());
                    break;
                case 6:
                    UseItem6();
                    break;
                case 7:
                    UseItem7();
                    break;
                case 8:
                    UseItem8();
                    break;
            }
            items[slot] = 0; // 아이템 사용 후 슬롯 비우기
            itemImages[slot].enabled = false;
            // Counts every use of every item, apart from the per-item counters the effect methods
            // raise.
            itemUseCount++;
        }
        else
        {
            Debug.Log($"슬롯 {slot + 1}에 아이템이 없습니다.");
        }
    }

    private void UseItem1()
    {
        // 플레이어 점프
        Rigidbody2D playerRigidbody = player.GetComponent<Rigidbody2D>();
        // Read fresh from the player here; this local hides the field of the same name.
        PlayerController playerController = player.GetComponent<PlayerController>();

        if (playerRigidbody != null && playerController != null)
        {
            // An upward impulse of the player's own jumpForce, added to whatever velocity it
            // already has.
            playerRigidbody.AddForce(Vector2.up * playerController.jumpForce, ForceMode2D.Impulse);
        }
        PlayParticle(0);

        useItem1Count++;
    }

    private void UseItem2()
    {
        // 생명체에게 딜 + HP 회복
        if (killZonePrefab != null)
        {
            Vector3 playerPosition = player.transform.position;
            // The kill zone appears at the player's position at the moment of use.
            Instantiate(killZonePrefab, playerPosition, Quaternion.identity);
            Debug.Log("Kill zone instantiated at: " + playerPosition);
            PlayParticle(1);
        }
        else
        {
            Debug.LogWarning("killZonePrefab이 할당되지 않았습니다.");
        }

        useItem2Count++;
    }

    private void UseItem3()
    {
        if (rockPrefab != null)
        {
            Vector3 spawnPosition = player.transform.position;
            // Offset of one unit places the rock beside the player on the side the sprite faces.
            float offsetAmount = 1f; // 바위 프리팹의 가로 길이

            SpriteRenderer playerSpriteRenderer = player.GetComponent<SpriteRenderer>();
            if (playerSpriteRenderer != null)
            {
                if (playerSpriteRenderer.flipX) // 왼쪽을 쳐다보고 있을 때
                {
                    // flipX true is read as facing left, the opposite of how Fish uses the flag.
                    spawnPosition.x -= offsetAmount;
                }
                else // 오른쪽을 쳐다보고 있을 때
                {
                    spawnPosition.x += offsetAmount;
                }
            }
            else
            {
                Debug.LogWarning("SpriteRenderer를 찾을 수 없습니다.");
            }

            // 바위 프리팹의 세로 길이 절반만큼 위로 설정
            spawnPosition.y += 0.5f;

            // The rock sits one unit to the side and half a unit up from the player's pivot.
            Instantiate(rockPrefab, spawnPosition, Quaternion.identity);
            // Uses the rock's position, so the particle appears at the rock and not on the player.
            PlayParticle(2, spawnPosition);
            blockCreateCount++;

        }
        else
        {
            Debug.LogWarning("rockPrefab이 할당되지 않았습니다.");
        }
    }


    private void UseItem4()
    {
        // Transform.Find with a plain name looks only at direct children of the player.
        Transform shieldParticle = player.transform.Find("ShieldParticle");
        if (shieldParticle != null)
        {
            shieldParticle.gameObject.SetActive(true);
        }

        PlayerController playerController = player.GetComponent<PlayerController>();
        if (playerController != null)
        {
            // The shield effect itself lives in PlayerController; this method only turns on the
            // visual and calls it.
            playerController.ActivateShield();
        }
        PlayParticle(3);

        usedShieldItem++;
    }

    private IEnumerator UseItem5()
    {
        PlayParticle(4);
        // 플레이어 대쉬
        Rigidbody2D playerRigidbody = player.GetComponent<Rigidbody2D>();
        SpriteRenderer playerSpriteRenderer = player.GetComponent<SpriteRenderer>();

        if (playerRigidbody != null && playerSpriteRenderer != null)
        {
            // 5 units over 0.3 seconds gives about 16.67 units per second; at a fixed step of 0.02
            // seconds each step moves about 0.33 units.
            float dashDistance = 5f;  // 대쉬 거리
            float dashDuration = 0.3f;  // 대쉬 지속 시간
            float dashSpeed = dashDistance / dashDuration; // 대쉬 속도 계산

            // The dash goes the way the sprite faces: flipX true means left, giving -1.
            float dashDirection = playerSpriteRenderer.flipX ? -1 : 1;  // 대쉬 방향 결정

            // Zeroing velocity first keeps earlier motion from adding to the dash distance.
            playerRigidbody.velocity = Vector2.zero; // 기존 속도 초기화

            float startTime = Time.time;

            while (Time.time < startTime + dashDuration)
            {
                // MovePosition moves the body through physics each fixed step instead of setting
                // the transform directly.
                playerRigidbody.MovePosition(playerRigidbody.position + new Vector2(dashSpeed * dashDirection * Time.fixedDeltaTime, 0));
                // Leaves one afterimage per physics step along the dash path.
                CreateDashEffect();  // 대시 효과 생성
                yield return new WaitForFixedUpdate(); // 다음 물리 갱신까지 대기
            }

            // Stopping here keeps the body from drifting on after the dash ends.
            playerRigidbody.velocity = Vector2.zero;

            usedDashItem++;
        }
        else
        {
            Debug.LogWarning("Rigidbody2D 또는 SpriteRenderer를 찾을 수 없습니다.");
        }
    }

    private void CreateDashEffect()
    {
        // Afterimage: a new object copying the player's current sprite, position and scale, drawn
        // at 10 percent alpha and destroyed after 0.2 seconds.
        GameObject effect = new GameObject();
        SpriteRenderer spriteRenderer = effect.AddComponent<SpriteRenderer>();
        spriteRenderer.sprite = player.GetComponent<SpriteRenderer>().sprite;
        spriteRenderer.transform.position = player.transform.position;
        spriteRenderer.transform.localScale = player.transform.localScale;
        spriteRenderer.color = new Color(1f, 1f, 1f, 0.1f);
        Destroy(effect, 0.2f);
    }

    private void UseItem6()
    {
        if (icePrefab != null)
        {
            Vector3 spawnPosition = player.transform.position;
            // The ice effect appears at the player's position.
            Instantiate(icePrefab, spawnPosition, Quaternion.identity);

            PlayParticle(5, spawnPosition);

            freezeItemCount++;
        }
        else
        {
            Debug.LogWarning("icePrefab이 할당되지 않았습니다.");
        }
    }

    private void UseItem7()
    {
        if (item7Prefab != null)
        {
            Vector3 spawnPosition = player.transform.position;

            Quaternion rotation = Quaternion.identity;
            SpriteRenderer playerSpriteRenderer = player.GetComponent<SpriteRenderer>();
            if (playerSpriteRenderer != null && playerSpriteRenderer.flipX)
            {
                // A 180 degree turn about y makes the spawned object face left to match the
                // player's sprite.
                rotation = Quaternion.Euler(0, 180, 0);
            }

            Instantiate(item7Prefab, spawnPosition, rotation);

            usedTeleportItem++;
        }
        else
        {
            Debug.LogWarning("item7Prefab이 할당되지 않았습니다.");
        }

    }

    private void UseItem8()
    {
        int healAmount = 1;
        // Heals one point, capped at maxHP: at 5 of 5 the display stays at 5.
        currentHP = Mathf.Clamp(currentHP + healAmount, 0, maxHP);
        UpdateHearts();

        // 플레이어 체력 업데이트
        if (playerController != null)
        {
            // The player's own HP is raised and clamped separately, against the player's own
            // maxHP.
            playerController.HP = Mathf.Clamp(playerController.HP + healAmount, 0, playerController.maxHP);
        }

        // Counts heal points actually requested, not points gained, so healing at full HP still
        // adds one.
        healthRecovered += healAmount;
        usedHealthItem++;
        // Uses the position overload, so the particle is placed at the player's current spot.
        PlayParticle(6, player.transform.position);
    }

    private void PlayParticle(int index)
    {
        // Indexes with no prefab slot are ignored quietly, so an item with no matching particle
        // still works.
        if (index < 0 || index >= particleSystemPrefabs.Length)
        {
            return;
        }

        if (particleSystemPrefabs[index] != null)
        {
            // 기존 파티클 인스턴스가 있으면 파괴
            if (activeParticleSystems[index] != null)
            {
                // Only one instance per index: using the same item again replaces an effect that
                // is still playing.
                Destroy(activeParticleSystems[index]);
            }

            // 새로운 파티클 인스턴스 생성
            activeParticleSystems[index] = Instantiate(particleSystemPrefabs[index], player.transform.position, Quaternion.identity);
            // This overload times destruction with Destroy's delay; the overload below uses a
            // coroutine on this controller.
            Destroy(activeParticleSystems[index], 2.0f); // 2초 후 파티클 인스턴스를 파괴하여 메모리 누수 방지
        }
    }

    private void PlayParticle(int index, Vector3 position)
    {
        if (index < 0 || index >= particleSystemPrefabs.Length)
        {
            return;
        }

        if (particleSystemPrefabs[index] != null)
        {
            // 기존 파티클 인스턴스가 있으면 파괴
            if (activeParticleSystems[index] != null)
            {
                Destroy(activeParticleSystems[index]);
            }

            // 새로운 파티클 인스턴스 생성
            activeParticleSystems[index] = Instantiate(particleSystemPrefabs[index], position, Quaternion.identity);
            // The coroutine runs on this controller, so it only completes while this controller is
            // active.
            StartCoroutine(DestroyParticleAfterDelay(activeParticleSystems[index], 2.0f)); // 2초 후 파티클 인스턴스를 파괴하여 메모리 누수 방지
        }
    }

    private IEnumerator DestroyParticleAfterDelay(GameObject particleSystem, float delay)
    {
        yield return new WaitForSeconds(delay);
        // A newer effect of the same index may already have destroyed this one; Unity's null check
        // is true for destroyed objects, so it is skipped.
        if (particleSystem != null)
        {
            Destroy(particleSystem);
        }
    }

    // 업적 달성 여부 확인 함수
    public void CheckAchievements()
    {
        // Stage and save slot numbers are 1-based in GameManager, so both are shifted to 0-based
        // indexes.
        int currentStageIndex = GameManager.Instance.currentStage - 1;
        var playerData = SaveManager.Load(GameManager.Instance.activeSaveSlot - 1);

        if (playerData == null)
        {
            Debug.LogWarning("Player data not found.");
            return;
        }

        // Each entry is a string of '0' and '1' marks, one per achievement; the entry for this
        // stage needs at least three characters for the loop below.
        string[] SoulStages = playerData.SoulStages;
        if (SoulStages == null || SoulStages.Length == 0)
        {
            Debug.LogWarning("Soul stages not found or empty.");
            return;
        }

        // One row per stage with three conditions. For example, on stage 2 (row 1), 4 item uses, 3
        // kills and 85 seconds make all three true. The last row grants all three without
        // conditions.
        bool[][] achievementMatrix =
        {
            new bool[] { itemUseCount >= 10, distanceTraveled <= 200, damageTaken <= 3 },
            new bool[] { itemUseCount >= 3, enemyKillCount >= 3, stageClearTime <= 90.0f },
            new bool[] { distanceTraveled <= 300, enemyKillCount >= 3, stageClearTime <= 120.0f },
            new bool[] { itemUseCount == 0, distanceTraveled <= 200, PlayerJumpCount <= 60 },
            new bool[] { usedDashItem >= 10, stageClearTime <= 60.0f, damageTaken >= 3 },
            new bool[] { enemyKillCount <= 1, damageTaken <= 1, usedHealthItem == 0 },
            new bool[] { usedSkul >= 5, usedHealthItem <= 2, stageClearTime <= 110.0f },
            new bool[] {
                true,
                true,
                true
            }
        };

        // Stages outside the eight rows skip the check, but the save below is still written.
        if (currentStageIndex >= 0 && currentStageIndex < achievementMatrix.Length)
        {
            for (int i = 0; i < achievementMatrix[currentStageIndex].Length; i++)
            {
                // Only unearned marks change, so each achievement adds to SoulCount at most once
                // over repeated clears.
                if (achievementMatrix[currentStageIndex][i] && SoulStages[currentStageIndex][i] == '0')
                {
                    // Strings are immutable, so the mark is rebuilt: "010" with i equal to 2
                    // becomes "011".
                    SoulStages[currentStageIndex] = SoulStages[currentStageIndex].Substring(0, i) + "1" + SoulStages[currentStageIndex].Substring(i + 1);
                    playerData.SoulCount++;
                }
            }
        }
        // 결과 저장 (업적 달성 여부)
        playerData.SoulStages = SoulStages;
        // Writes back to the same 0-based slot it was loaded from.
        SaveManager.Save(GameManager.Instance.activeSaveSlot - 1, playerData);
    }

    public void RestartPopupOpen()
    {
        if (restartPopup != null)
        {
            restartPopup.SetActive(true);
        }
    }

    public void TogglePause()
    {
        // Each call flips the state, so one button can both pause and resume.
        isPaused = !isPaused;

        if (isPaused)
        {
            // With timeScale 0, Time.time stops advancing, so the stage timer also holds while
            // paused.
            Time.timeScale = 0; // 게임 일시정지

            if (pauseMenu != null)
            {
                pauseMenu.SetActive(true); // 일시정지 메뉴 UI 활성화
            }
        }
        else
        {
            Time.timeScale = 1; // 게임 재개

            if (pauseMenu != null)
            {
                pauseMenu.SetActive(false); // 일시정지 메뉴 UI 비활성화
            }
        }
    }

    public void GameClearPopupOpen()
    {
        // The clear sound plays even when no clear popup is assigned.
        AudioManager.Instance.PlaySFX("clear");

        if (clearPopup != null)
        {
            clearPopup.SetActive(true);
            // Achievements are checked only when clearPopup is assigned.
            CheckAchievements(); // 게임 클리어 시 업적 확인 함수 호출
        }
    }

    // Getter and Setter for playerJumpCount
    public int PlayerJumpCount
    {
        // Read by the fourth row of the achievement matrix, which allows at most 60 jumps.
        get { return playerJumpCount; }
        set { playerJumpCount = value; }
    }

    public int ItemUseCount
    {
        get { return itemUseCount; }
        set { itemUseCount = value; }
    }

    public int UseItem1Count
    {
        get { return useItem1Count; }
        set { useItem1Count = value; }
    }

    public int UseItem2Count
    {
        get { return useItem2Count; }
        set { useItem2Count = value; }
    }

    public int EnemyKillCount
    {
        get { return enemyKillCount; }
        set { enemyKillCount = value; }
    }

    public int BlockCreateCount
    {
        get { return blockCreateCount; }
        set { blockCreateCount = value; }
    }

    public int UsedShieldItem
    {
        get { return usedShieldItem; }
        set { usedShieldItem = value; }
    }

    public int UsedDashItem
    {
        get { return usedDashItem; }
        set { usedDashItem = value; }
    }

    public int FreezeItemCount
    {
        get { return freezeItemCount; }
        set { freezeItemCount = value; }
    }

    public int UsedTeleportItem
    {
        get { return usedTeleportItem; }
        set { usedTeleportItem = value; }
    }

    public int UsedHealthItem
    {
        get { return usedHealthItem; }
        set { usedHealthItem = value; }
    }

    public int HealthRecovered
    {
        get { return healthRecovered; }
        set { healthRecovered = value; }
    }

    /// <summary>
    /// Compared with 200 and 300 in the achievement rows.
    /// </summary>
    public double DistanceTraveled
    {
        get { return distanceTraveled; }
        set { distanceTraveled = value; }
    }

    public float StageClearTime
    {
        // While the stage runs unpaused, Update overwrites any value set here on the next frame.
        get { return stageClearTime; }
        set { stageClearTime = value; }
    }

    public int DamageTaken
    {
        // Used both as an upper limit and, on stage 5, as a minimum of 3.
        get { return damageTaken; }
        set { damageTaken = value; }
    }

    public int UsedSkul
    {
        // Stage 7 needs at least 5 of these.
        get { return usedSkul; }
        set { usedSkul = value; }
    }
}
