/*
 * Keeps one persistent debug overlay across scenes, which the backquote key shows or hides. While
 * shown, it rewrites its text every frame from GameManager's save slot, level and stage, and adds
 * IngameController statistics in scenes whose names start with "Stage". The controller reference
 * is refreshed on each scene load.
 */
using UnityEngine;
using TMPro;
using UnityEngine.SceneManagement;

public class DebugManager : MonoBehaviour
{
    public static DebugManager debugManagerInstance;
    private IngameController ingameController; // IngameController 참조를 위한 변수 추가
    public TextMeshProUGUI debugTexttmp;
    public GameObject debugTextobj;
    private bool isDebugMode = false;
    private bool isIngame = false;


    /// <summary>
    /// The first instance keeps itself across scene loads and is the only one that finds its text
    /// and subscribes to sceneLoaded. Any later copy destroys its own GameObject.
    /// </summary>
    void Awake()
    {
        if (debugManagerInstance == null)
        {
            debugManagerInstance = this;
            DontDestroyOnLoad(gameObject);
            
            // Passing true includes inactive children, so the text is found even if it starts
            // hidden.
            debugTexttmp = GetComponentInChildren<TextMeshProUGUI>(true);
            debugTextobj = debugTexttmp != null ? debugTexttmp.gameObject : null;
            
            SceneManager.sceneLoaded += OnSceneLoaded;
        }
        else if (debugManagerInstance != this)
        {
            Destroy(gameObject);
        }
    }

    void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        if (scene.name.StartsWith("Stage"))
        {
            // Looked up again on each Stage scene load. It may be null, which the ingame block
            // checks before use.
            ingameController = FindObjectOfType<IngameController>();
            isIngame = true;

            if (ingameController == null)
                Debug.LogWarning("IngameController를 찾을 수 없습니다.");
        }
        else
        {
            isIngame = false;
        }
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.BackQuote))
        {
            // The text object's visibility follows the toggle. While the overlay is off, the text
            // is not updated.
            isDebugMode = !isDebugMode;
            debugTextobj.SetActive(isDebugMode);
        }

        if (isDebugMode)
        {
            UpdateDebugText();
        }
    }

    void UpdateDebugText()
    {
        // The text is replaced, not appended, each frame, so the ingame block below is added to a
        // fresh string.
        debugTexttmp.text = $"activeSlot: {GameManager.Instance.activeSaveSlot}\nplayerLv: {GameManager.Instance.playerLevel}\ncurrentStage: {GameManager.Instance.currentStage}";

        if (isIngame && ingameController != null)
        {
            debugTexttmp.text += $"\n--- Ingame Stats ---" +
                                 $"\n점프횟수: {ingameController.PlayerJumpCount}" +
                                 $"\n이동한거리: {ingameController.DistanceTraveled:F2}m" +
                                 $"\n클리어한 시간: {ingameController.StageClearTime:F2}sec" +
                                 $"\n입은 피해: {ingameController.DamageTaken}" +
                                 $"\n사용한 아이템 개수: {ingameController.ItemUseCount}" +
                                 $"\n사용한 점프 아이템 수: {ingameController.UseItem1Count}" +
                                 $"\n사용한 폭발 아이템 수: {ingameController.UseItem2Count}" +
                                 $"\n처치한 적의 개수: {ingameController.EnemyKillCount}" +
                                 $"\n사용한 바위 아이템 수: {ingameController.BlockCreateCount}" +
                                 $"\n사용한 실드 아이템 수: {ingameController.UsedShieldItem}" +
                                 $"\n사용한 대쉬 아이템 수: {ingameController.UsedDashItem}" +
                                 $"\n사용한 얼음 아이템 수: {ingameController.FreezeItemCount}" +
                                 $"\n사용한 텔포 아이템 수: {ingameController.UsedTeleportItem}" +
                                 $"\n사용한 회복 아이템 수: {ingameController.UsedHealthItem}" +
                                 $"\n회복한 체력: {ingameController.HealthRecovered}" +
                                 $"\n사용한 해골 아이템 수: {ingameController.UsedSkul}";
        }
    }
}
