/*
 * Runs a timed boss stage. GameStart fades out a marker sprite and shows the boss, and then Update
 * counts down three minutes while spawning items, monsters, falling and sweeping hands, and
 * towers, each on its own timer. Each spawner has a countdown field that is reduced by frame time
 * and reset to its interval when it reaches zero. When the countdown ends, the player is made
 * invincible, the screen and boss fade out, and the credits scroll while the player's level is
 * saved to the active slot and achievements are checked. After that, the level-select scene is
 * loaded additively and the stage scene is unloaded.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class BossController : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance to wake; a later copy destroys its own object.
    /// </summary>
    public static BossController Instance { get; private set; }

    public GameObject BossPoint;
    public GameObject Boss;
    public TextMeshProUGUI BossTimer;

    public GameObject handroad1;
    public GameObject handroad2;
    public GameObject hand1;
    public GameObject hand2;

    public GameObject handroad3;
    public GameObject hand3;
    public GameObject hand4;

    public Image blackoutPanel;

    public GameObject[] items;
    public GameObject[] monsters;
    public GameObject[] specialMonsters;

    public GameObject item2Prefab;
    public RectTransform creditsText;
    public float creditsScrollSpeed = 50f;

    /// <summary>
    /// Set once ScrollCredits reaches its end position, which stops Update from moving the credits
    /// any further.
    /// </summary>
    bool scrollStop = false;

    PlayerController playerController;
    IngameController ingameController;

    /// <summary>
    /// Seconds, so the fight lasts three minutes and the display starts just under 03:00.
    /// </summary>
    private float timerDuration = 180f;
    private float itemSpawnInterval = 8f;
    private float item2SpawnInterval = 10f;
    private float hand1Hand2SpawnInterval = 10f;
    private float hand3Hand4SpawnInterval = 10f;
    private float towerSpawnInterval = 10f;

    private float timerRemaining;
    private bool timerRunning = false;
    /// <summary>
    /// Guards ActivateSpecialMonsters so the special monsters are switched on only once, in the
    /// final minute.
    /// </summary>
    private bool specialMonstersVisible = false;

    private float itemSpawnTimer;
    private float monsterSpawnTimer;
    private float item2SpawnTimer;
    private float hand1Hand2SpawnTimer;
    private float hand3Hand4SpawnTimer;

    public GameObject towerPrefab;
    private float towerSpawnTimer;

    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Destroy(gameObject);
        }

        // PlayerController 컴포넌트를 씬 내에서 자동으로 찾기
        playerController = FindObjectOfType<PlayerController>();

        // The credits stay hidden until the countdown ends, and Update only scrolls them while
        // they are active.
        creditsText.gameObject.SetActive(false);

        GameObject ingameControllerObject = GameObject.FindWithTag("IngameController");
        if (ingameControllerObject != null)
        {
            ingameController = ingameControllerObject.GetComponent<IngameController>();
        }
    }

    public void GameStart()
    {
        // The boss music replaces the stage's track. The item2 and tower timers start now, while
        // the other timers start only after the entrance fade.
        AudioManager.Instance.PlayBGM("8-white2");
        StartCoroutine(BossStartReady());
        item2SpawnTimer = item2SpawnInterval;
        towerSpawnTimer = towerSpawnInterval;
    }

    IEnumerator BossStartReady()
    {
        SpriteRenderer spriteRenderer = BossPoint.GetComponent<SpriteRenderer>();
        Color originalColor = spriteRenderer.color;

        float duration = 2f;
        float elapsedTime = 0f;

        // Fades the marker's alpha from 1 to 0 over two seconds. The loop exits before the ratio
        // reaches 1, so the assignment after it sets exactly 0.
        while (elapsedTime < duration)
        {
            float alpha = Mathf.Lerp(1f, 0f, elapsedTime / duration);
            spriteRenderer.color = new Color(originalColor.r, originalColor.g, originalColor.b, alpha);
            elapsedTime += Time.deltaTime;
            yield return null;
        }

        spriteRenderer.color = new Color(originalColor.r, originalColor.g, originalColor.b, 0f);
        BossPoint.SetActive(false);

        // Every timer starts at its full interval, so nothing spawns until eight to ten seconds
        // into the fight. Monsters reuse the 8-second item interval.
        timerRemaining = timerDuration;
        itemSpawnTimer = itemSpawnInterval;
        monsterSpawnTimer = itemSpawnInterval;
        hand1Hand2SpawnTimer = hand1Hand2SpawnInterval;
        hand3Hand4SpawnTimer = hand3Hand4SpawnInterval;
        timerRunning = true;
        Boss.SetActive(true);
        SpriteRenderer bossSpriteRenderer = Boss.GetComponent<SpriteRenderer>();
        // The boss is drawn slightly translucent at 0.96 alpha, which is the value FadeOutBoss
        // fades down from.
        bossSpriteRenderer.color = new Color(bossSpriteRenderer.color.r, bossSpriteRenderer.color.g, bossSpriteRenderer.color.b, 0.96f);
    }

    void Update()
    {
        if (timerRunning)
        {
            // The countdown branch runs while time remains. On the frame after it reaches zero or
            // below, the clear branch runs once, because timerRunning is then cleared.
            if (timerRemaining > 0)
            {
                timerRemaining -= Time.deltaTime;
                // Example: with 125.4 seconds left, minutes is 2 and seconds is 5, shown as 02:05.
                int minutes = Mathf.FloorToInt(timerRemaining / 60F);
                int seconds = Mathf.FloorToInt(timerRemaining % 60F);
                BossTimer.text = string.Format("{0:00}:{1:00}", minutes, seconds);

                // minutes drops below 1 once fewer than 60 seconds remain, which is the last
                // minute of the fight.
                if (minutes < 1 && !specialMonstersVisible)
                {
                    ActivateSpecialMonsters();
                }

                itemSpawnTimer -= Time.deltaTime;
                if (itemSpawnTimer <= 0)
                {
                    // Each interval spawns two items, one in a left column and one in a right
                    // column, each at one of three heights chosen with roughly equal odds. Each
                    // height has its own x position.
                    float randomY = GetRandomYPosition(3f, 6f, 9f);
                    itemSpawnTimer = itemSpawnInterval;
                    
                    if(randomY == 3)
                        InstantiateRandomItemAtPoint(new Vector3(0.5f, 3f, 0)); //bottom
                    else if(randomY == 6)
                        InstantiateRandomItemAtPoint(new Vector3(-0.5f, 6f, 0)); //middle
                    else
                        InstantiateRandomItemAtPoint(new Vector3(-2.5f, 9f, 0)); //top


                        // This second pick is independent of the first, so both columns can get
                        // the same height.
                        randomY = GetRandomYPosition(3f, 6f, 9f);
                    if(randomY == 3)
                        InstantiateRandomItemAtPoint(new Vector3(8.5f, 3f, 0)); //bottom
                    else if(randomY == 6)
                        InstantiateRandomItemAtPoint(new Vector3(9.5f, 6f, 0)); //middle
                    else
                        InstantiateRandomItemAtPoint(new Vector3(11.5f, 9f, 0)); //top
                }

                monsterSpawnTimer -= Time.deltaTime;
                if (monsterSpawnTimer <= 0)
                {
                    monsterSpawnTimer = itemSpawnInterval;
                    // One monster appears on each side, at height 2.5 or 5.5 with even odds.
                    InstantiateRandomMonsterAtPoint(new Vector3(-0.5f, GetRandomYPosition(2.5f, 5.5f), 0)); //left
                    InstantiateRandomMonsterAtPoint(new Vector3(9.5f, GetRandomYPosition(2.5f, 5.5f), 0)); //right
                }

                item2SpawnTimer -= Time.deltaTime;
                if (item2SpawnTimer <= 0)
                {
                    item2SpawnTimer = item2SpawnInterval;
                    // The second item type always spawns at one fixed point near the bottom
                    // centre, every ten seconds.
                    Instantiate(item2Prefab, new Vector3(4.5f, 0.5f, 0), Quaternion.identity);
                }

                hand1Hand2SpawnTimer -= Time.deltaTime;
                if (hand1Hand2SpawnTimer <= 0)
                {
                    hand1Hand2SpawnTimer = hand1Hand2SpawnInterval;
                    // Each interval one of the two vertical hands drops, with even odds: hand1
                    // somewhere in x -2 to 2, or hand2 somewhere in x 7 to 12.
                    if (Random.value <= 0.5f)
                    {
                        StartCoroutine(ActivateHandRoad(handroad1, hand1, -2f, 2f));
                    }
                    else
                    {
                        StartCoroutine(ActivateHandRoad(handroad2, hand2, 7f, 12f));
                    }
                }

                // With 180 seconds in total, the sideways hands and the towers join the fight
                // after the first minute, once 120 seconds remain.
                if (timerRemaining <= 120f)
                {
                    hand3Hand4SpawnTimer -= Time.deltaTime;
                    if (hand3Hand4SpawnTimer <= 0)
                    {
                        hand3Hand4SpawnTimer = hand3Hand4SpawnInterval;
                        StartCoroutine(ActivateHandRoad3AndHands());
                    }
                }

                if (timerRemaining <= 120f)
                {
                    towerSpawnTimer -= Time.deltaTime;
                    if (towerSpawnTimer <= 0)
                    {
                        towerSpawnTimer = towerSpawnInterval;
                        InstantiateTower();
                    }
                }
            }
            else
            {
                // Clearing timerRunning makes this end sequence run only once.
                timerRunning = false;
                BossTimer.text = "Clear!";

                // 플레이어 무적 활성화
                if (playerController != null)
                {
                    playerController.SetInvincible(true);
                }

                // Both coroutines run side by side: the blackout and the boss fade take about four
                // seconds, while the credits start scrolling at once.
                StartCoroutine(FadeOutBoss());
                StartCoroutine(ScrollCredits());
            }
        }

        // Moves the credits each frame while they are shown and not yet stopped. ScrollCredits
        // also moves them until it sets scrollStop.
        if (creditsText.gameObject.activeSelf && !scrollStop)
        {
            creditsText.anchoredPosition += new Vector2(0, creditsScrollSpeed * Time.deltaTime);
        }
    }

    void ActivateSpecialMonsters()
    {
        foreach (var monster in specialMonsters)
        {
            if (monster != null)
            {
                monster.SetActive(true);
            }
        }
        specialMonstersVisible = true;
    }

    IEnumerator FadeOutBoss()
    {
        // Hand들 즉시 비활성화
        hand1.SetActive(false);
        // Hides all four hands at once, then waits for the three-second blackout before fading the
        // boss from 0.96 to 0 over one second and deactivating it.
        hand2.SetActive(false);
        hand3.SetActive(false);
        hand4.SetActive(false);
        
        blackoutPanel.gameObject.SetActive(true);
        yield return FadeToBlack();

        SpriteRenderer bossSpriteRenderer = Boss.GetComponent<SpriteRenderer>();
        Color originalColor = bossSpriteRenderer.color;

        float duration = 1f;
        float elapsedTime = 0f;

        while (elapsedTime < duration)
        {
            float alpha = Mathf.Lerp(0.96f, 0f, elapsedTime / duration);
            bossSpriteRenderer.color = new Color(originalColor.r, originalColor.g, originalColor.b, alpha);
            elapsedTime += Time.deltaTime;
            yield return null;
        }

        bossSpriteRenderer.color = new Color(originalColor.r, originalColor.g, originalColor.b, 0f);
        Boss.SetActive(false);
    }

    IEnumerator FadeToBlack()
    {
        float duration = 3f;
        float elapsedTime = 0f;

        // Keeps the panel's RGB and ramps only the alpha, from 0 to 1 over three seconds, ending
        // fully opaque.
        Color panelColor = blackoutPanel.color;

        while (elapsedTime < duration)
        {
            float alpha = Mathf.Lerp(0f, 1f, elapsedTime / duration);
            blackoutPanel.color = new Color(panelColor.r, panelColor.g, panelColor.b, alpha);
            elapsedTime += Time.deltaTime;
            yield return null;
        }

        blackoutPanel.color = new Color(panelColor.r, panelColor.g, panelColor.b, 1f);
    }

    /// <summary>
    /// Shows a warning road at a random x in [minX, maxX] for one second. The hand then drops at
    /// that x from y 12 to y 1 over three seconds and is hidden, keeping the road's z throughout.
    /// </summary>
    IEnumerator ActivateHandRoad(GameObject handroad, GameObject hand, float minX, float maxX)
    {
        Vector3 handroadPosition = handroad.transform.position;
        handroadPosition.x = Random.Range(minX, maxX);
        handroad.transform.position = handroadPosition;
        handroad.SetActive(true);

        yield return new WaitForSeconds(1f);

        handroad.SetActive(false);

        Vector3 handPosition = handroadPosition;
        handPosition.y = 12f;
        hand.transform.position = handPosition;
        hand.SetActive(true);

        float elapsedTime = 0f;
        float duration = 3f;
        Vector3 start = handPosition;
        Vector3 end = new Vector3(handPosition.x, 1f, handPosition.z);

        while (elapsedTime < duration)
        {
            hand.transform.position = Vector3.Lerp(start, end, elapsedTime / duration);
            elapsedTime += Time.deltaTime;
            yield return null;
        }

        hand.transform.position = end;
        hand.SetActive(false);
    }

    /// <summary>
    /// Uses the same warning pattern on a horizontal road at a random height from 2 to 12. Then one
    /// of two hands sweeps across at that height in 1.2 seconds: hand3 left to right from x -5 to
    /// 14, or hand4 right to left from 14 to -4.
    /// </summary>
    IEnumerator ActivateHandRoad3AndHands()
    {
        Vector3 handroadPosition = handroad3.transform.position;
        handroadPosition.y = Random.Range(2f, 12f);
        handroad3.transform.position = handroadPosition;
        handroad3.SetActive(true);

        yield return new WaitForSeconds(1f);

        handroad3.SetActive(false);

        if (Random.value <= 0.5f)
        {
            StartCoroutine(MoveHandHorizontally(hand3, handroadPosition, -5f, 14f, 1.2f));
        }
        else
        {
            StartCoroutine(MoveHandHorizontally(hand4, handroadPosition, 14f, -4f, 1.2f));
        }
    }

    /// <summary>
    /// Lerps x from startX to endX while keeping startPosition's y and z. The assignment after the
    /// loop pins the hand exactly at endX before hiding it.
    /// </summary>
    IEnumerator MoveHandHorizontally(GameObject hand, Vector3 startPosition, float startX, float endX, float duration)
    {
        Vector3 handPosition = startPosition;
        handPosition.x = startX;
        hand.transform.position = handPosition;
        hand.SetActive(true);

        float elapsedTime = 0f;
        Vector3 start = handPosition;
        Vector3 end = new Vector3(endX, handPosition.y, handPosition.z);

        while (elapsedTime < duration)
        {
            hand.transform.position = Vector3.Lerp(start, end, elapsedTime / duration);
            elapsedTime += Time.deltaTime;
            yield return null;
        }

        hand.transform.position = end;
        hand.SetActive(false);
    }

    void InstantiateRandomItemAtPoint(Vector3 position)
    {
        if (items.Length == 0)
        {
            Debug.LogError("Items array is empty!");
            return;
        }

        // 위치에 약간의 오프셋을 추가하여 부딪히지 않도록 혹시몰라서..
        position.x += Random.Range(-0.3f, 0.3f);
        position.y += Random.Range(-0.3f, 0.3f);

        // The integer Random.Range excludes its upper bound, so every index from 0 to Length-1 can
        // be chosen.
        int randomIndex = Random.Range(0, items.Length);
        Debug.Log("Spawning item: " + items[randomIndex].name + " at position: " + position);
        Instantiate(items[randomIndex], position, Quaternion.identity);
    }

    void InstantiateRandomMonsterAtPoint(Vector3 position)
    {
        if (monsters.Length == 0)
        {
            Debug.LogError("Monsters array is empty!");
            return;
        }

        int randomIndex = Random.Range(0, monsters.Length);
        Debug.Log("Spawning monster: " + monsters[randomIndex].name + " at position: " + position);
        Instantiate(monsters[randomIndex], position, Quaternion.identity);
    }

    void InstantiateTower()
    {
        // Towers always appear at the right edge, mirrored to face left, and get a three-second
        // fire rate only when the prefab has a sprite renderer.
        Vector3 spawnPosition = new Vector3(9.5f, 0.4f, 0f);
        GameObject tower = Instantiate(towerPrefab, spawnPosition, Quaternion.identity);
        SpriteRenderer spriteRenderer = tower.GetComponent<SpriteRenderer>();
        FixedMonster fixedMonster = tower.GetComponent<FixedMonster>();
        if (spriteRenderer != null)
        {
            spriteRenderer.flipX = true;
            fixedMonster.fireRate = 3f;
        }
        Debug.Log("Spawning tower: " + towerPrefab.name + " at position: " + spawnPosition);
    }

    float GetRandomYPosition(float pos1, float pos2)
    {
        return Random.value < 0.5f ? pos1 : pos2;
    }

    float GetRandomYPosition(float pos1, float pos2, float pos3)
    {
        // The thresholds give chances of about 33, 33 and 34 percent, so the third position is
        // slightly more likely.
        float randomValue = Random.value;
        if (randomValue < 0.33f)
            return pos1;
        else if (randomValue < 0.66f)
            return pos2;
        else
            return pos3;
    }

    IEnumerator ScrollCredits()
    {
        Debug.Log("scroll start");
        creditsText.gameObject.SetActive(true);

        GameManager gameManager = GameManager.Instance;
        // Load the player data from the active save slot
        PlayerData playerData = SaveManager.Load(gameManager.activeSaveSlot - 1);
        string playerName = playerData != null ? playerData.PlayerName : "Player";

        // Starts the credits one screen height below their anchor so they scroll up into view.
        creditsText.anchoredPosition = new Vector2(creditsText.anchoredPosition.x, -Screen.height);

        TextMeshProUGUI creditsTextMesh = creditsText.GetComponent<TextMeshProUGUI>();
        creditsTextMesh.text += "\n\nThank you, " + playerName + "!";

        Debug.Log("save start");
        int slotIndex = gameManager.activeSaveSlot - 1;
        // Clearing the boss stores the current stage number as the player's level. It is written
        // back to the same slot only if the earlier load returned data.
        gameManager.playerLevel = gameManager.currentStage;
        // Save the updated player data back to the same save slot
        if (playerData != null)
        {
            playerData.Level = gameManager.playerLevel;
            SaveManager.Save(slotIndex, playerData);
            Debug.Log("Data saved successfully.");
        }
        else
        {
            Debug.LogError("Failed to load data from slot " + slotIndex);
        }
        ingameController.CheckAchievements();


        // Scrolls until the anchored y reaches 1000, then freezes the credits through scrollStop
        // and waits five seconds before switching scenes.
        while (creditsText.anchoredPosition.y < 1000)
        {
            creditsText.anchoredPosition += new Vector2(0, creditsScrollSpeed * Time.deltaTime);
            yield return null;
        }
        Debug.Log("scroll end");
        scrollStop = true;

        yield return new WaitForSeconds(5f); // Wait for 5 seconds before loading the next scene

        Debug.Log("Credits finished scrolling");
        Debug.Log("Ending Clear");
        // The menu music restarts and level select is added first; only then is the stage scene
        // unloaded by its "Stage" plus number name.
        AudioManager.Instance.PlayBGM("main");
        SceneManager.LoadSceneAsync("LevelSelect", LoadSceneMode.Additive);
        Debug.Log("Finish line reached. Returning to stage selection.");
        SceneManager.UnloadSceneAsync("Stage" + gameManager.currentStage);
    }
}
