/*
 * Runs the title and level-select side of the game as a single GameManager kept across scenes. It
 * holds the active slot, player level and stage, and draws the save-slot popup from SaveManager
 * data. On each LevelSelect load it shows that slot's stage buttons and soul counts. It also wires
 * the settings controls to setters that apply each value and store it in PlayerPrefs, and after
 * every scene load it destroys objects named as clones.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.SceneManagement;

public class GameManager : MonoBehaviour
{
    private static GameManager instance;
    public GameObject[] saveSlotText = new GameObject[4];
    public GameObject[] stageSlots = new GameObject[4];
    public GameObject mainscene;
    public Canvas mainCanvas;
    public Image backgroundImage;
    public GameObject setpopup, savepopup, deletepopup, delpopuptext, startpopup;
    public TMP_InputField startname;

    // 전역 변수
    private string[] colors = { "black", "red", "orange", "yellow", "green", "blue", "purple", "white" };
    /// <summary>
    /// Holds an entry for every name in colors, so any name GetColorName returns is found here.
    /// </summary>
    private Dictionary<string, Color> colorMap = new Dictionary<string, Color>
    {
        { "black", Color.black },
        { "red", Color.red },
        { "orange", new Color(1f, 0.65f, 0f) },
        { "yellow", Color.yellow },
        { "green", Color.green },
        { "blue", Color.blue },
        { "purple", new Color(0.5f, 0f, 0.5f) },
        { "white", Color.white }
    };
    /// <summary>
    /// -1 means no slot is chosen. The slot is passed to SaveManager.Load minus one, whereas
    /// UpdateSaveSlot loads indices 0 to 3 directly.
    /// </summary>
    public int activeSaveSlot = -1;
    public int playerLevel = 0;
    public int currentStage = -1;

    /// <summary>
    /// Filled by LoadButtons from objects named st1Btn to st8Btn; index i is the button for stage i
    /// + 1.
    /// </summary>
    private GameObject[] stageButtons = new GameObject[8];
    private TextMeshProUGUI[] totalSoulText = new TextMeshProUGUI[8];
    private TextMeshProUGUI myTotalSoulText;

    // 설정 창 관련 변수
    public TMP_Dropdown resolutionDropdown;
    public Toggle fullscreenToggle;
    public Slider volumeSlider;
    public Slider bgmVolumeSlider;
    public Slider SfxVolumeSlider;

    // 해상도 옵션
    private List<Vector2Int> resolutions = new List<Vector2Int>
    {
        new Vector2Int(1920, 1080), new Vector2Int(1280, 720), new Vector2Int(854, 480),
        new Vector2Int(1024, 768), new Vector2Int(1600, 900)
    };

    /// <summary>
    /// Returns the stored instance, else one found in the scene, else a new GameObject with the
    /// component added. Awake runs during AddComponent and registers it, with no inspector
    /// references set.
    /// </summary>
    public static GameManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<GameManager>();
                if (instance == null)
                {
                    GameObject singleton = new GameObject("GameManager");
                    instance = singleton.AddComponent<GameManager>();
                }
            }

            return instance;
        }
    }

    void Start()
    {
        AudioManager.Instance.PlayBGM("main");

        // Listeners are attached before the saved values are loaded, so setting a control's value
        // can also fire its handler when the value changes.
        InitSettings(); // 설정 메뉴의 초기화
        LoadSettings();

        // 초기 배경 크기 설정
        AdjustBackgroundSize();
    }

    /// <summary>
    /// Subscribes before the duplicate check, so a duplicate also subscribes. Its OnDestroy removes
    /// that handler once Destroy takes effect.
    /// </summary>
    void Awake() // 게임 매니저는 씬 전환 시에도 유지
    {
        SceneManager.sceneLoaded += OnSceneLoaded;

        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Debug.LogWarning("씬에 두 개 이상의 게임 매니저가 존재합니다.");

            if (instance == this)
            {
                instance = null;
            }

            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Reapplies the background layout every frame, so window or resolution changes are picked up
    /// without an event.
    /// </summary>
    void Update()
    {
        // 화면 크기 변경 시 배경 크기 조정
        AdjustBackgroundSize();
    }

    /// <summary>
    /// Stretches the background over its parent and enlarges it by a tenth of the screen size. On a
    /// 1920 × 1080 screen, sizeDelta comes to about (192, 108) in total.
    /// </summary>
    void AdjustBackgroundSize()
    {
        RectTransform bgRectTransform = backgroundImage.GetComponent<RectTransform>();

        if (bgRectTransform != null)
        {
            // 앵커와 오프셋을 조정하여 항상 꽉 차도록 설정
            bgRectTransform.anchorMin = new Vector2(0, 0); // 왼쪽 아래 고정
            bgRectTransform.anchorMax = new Vector2(1, 1); // 오른쪽 위 고정
            bgRectTransform.offsetMin = Vector2.zero; // 왼쪽 아래 여백 0
            bgRectTransform.offsetMax = Vector2.zero; // 오른쪽 위 여백 0

            // 배경 이미지를 살짝 확대하여 여백 없이 덮도록 설정
            float scaleFactor = 1.1f; // 10% 크게
            // With stretched anchors, sizeDelta is added to the parent rect's size and replaces
            // the zero offsets set above, so only the extra 10% goes there. The rect grows around
            // its pivot.
            bgRectTransform.sizeDelta = new Vector2(Screen.width * (scaleFactor - 1), Screen.height * (scaleFactor - 1));
        }
    }

    /// <summary>
    /// Only LevelSelect refreshes the level, buttons and soul texts. Clone cleanup runs after every
    /// load, additive ones included.
    /// </summary>
    void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        if (scene.name == "LevelSelect")
        {
            Debug.Log($"stageButtonLeve={activeSaveSlot }");
            // playerLevel is only raised to the saved level here, never lowered; a slot with no
            // save counts as level 0.
            var savedLevel = SaveManager.Load(activeSaveSlot-1)?.Level ?? 0;
            if (playerLevel < savedLevel) { playerLevel = savedLevel; }

            LoadButtons();
            UpdateButtonVisibility();
            UpdateSoulTexts(); // 캐릭터 획득 영혼 갯수 업데이트
        }
        DeleteClonedObjects();
    }

    /// <summary>
    /// GameObject.Find returns only active objects, so each button and text must be active when
    /// LevelSelect loads.
    /// </summary>
    void LoadButtons()
    {
        for (int i = 0; i < stageButtons.Length; i++)
        {
            stageButtons[i] = GameObject.Find($"st{i + 1}Btn");
        }

        // 캐릭터 획득 영혼 텍스트 로드
        myTotalSoulText = GameObject.Find("myTotalSoulText").GetComponent<TextMeshProUGUI>();

        for (int i = 0; i < totalSoulText.Length; i++)
        {
            totalSoulText[i] = GameObject.Find($"TotalSoulText{i + 1}").GetComponent<TextMeshProUGUI>();
        }
    }

    /// <summary>
    /// Index 0 (stage 1) is left as the scene has it. Indices 1 to playerLevel are shown, and then
    /// index playerLevel is decided again by souls. At level 2 with 3 souls it is hidden because 4
    /// are needed; with 4 souls it stays shown.
    /// </summary>
    void UpdateButtonVisibility()
    {
        for (int j = 1; j < stageButtons.Length; j++)
        {
            if (j <= playerLevel) { stageButtons[j].SetActive(true); }
            else { stageButtons[j].SetActive(false); }
        }
        // 특정 레벨에서의 영혼 개수 확인 및 다음 스테이지 버튼 활성화
        PlayerData playerData = SaveManager.Load(activeSaveSlot - 1);
        // A slot with no save counts as 0 souls.
        int soulCount = playerData != null ? playerData.SoulCount : 0;

        // playerLevel별 소울 요구 조건 맵핑
        int[] soulRequirements = { 0, 2, 4, 7, 10, 14, 17, 20 };

        if (playerLevel < soulRequirements.Length && soulCount >= soulRequirements[playerLevel])
        {
            stageButtons[playerLevel].SetActive(true);
        }
        else
        {
            // 조건이 충족되지 않으면 비활성화 유지
            if (playerLevel < stageButtons.Length)
            {
                stageButtons[playerLevel].SetActive(false);
            }
        }
    }

    // 스테이지별 영혼 갯수 텍스트 표시
    void UpdateSoulTexts()
    {
        // Does nothing when the slot has no save, leaving the texts as the scene set them.
        PlayerData playerData = SaveManager.Load(activeSaveSlot - 1);
        if (playerData != null)
        {
            // The total comes from the saved SoulCount, not from the per-stage strings counted
            // below.
            myTotalSoulText.text = $"획득한 총 영혼:\n{playerData.SoulCount}";
            for (int i = 0; i < playerData.SoulStages.Length; i++)
            {
                int soulCount = 0;
                string soulsForStage = playerData.SoulStages[i];
                // Counts the '1' characters of the stage string, so "1011" gives 3.
                for (int j = 0; j < soulsForStage.Length; j++)
                {
                    if (soulsForStage[j] == '1')
                    {
                        soulCount++;
                    }
                }
                totalSoulText[i].text = $"획득한 영혼:\n{soulCount}";
            }
        }
    }

    void OnDestroy()
    {
        // Removes the handler added in Awake, on a destroyed duplicate too, so no dead instance
        // receives scene loads.
        SceneManager.sceneLoaded -= OnSceneLoaded;
    }

    public void LoadSceneAdditively(string SceneName)
    {
        // The main scene object is hidden rather than unloaded. The added scene's load also
        // triggers OnSceneLoaded.
        mainscene.SetActive(false);
        SceneManager.LoadScene(SceneName, LoadSceneMode.Additive);
    }

    public void SavePopupOpen()
    {
        savepopup.SetActive(true);
        UpdateSaveSlot();
    }
    public void SavePopupClose()
    {
        savepopup.SetActive(false);
    }

    public void SetPopupOpen()
    {
        setpopup.SetActive(true);
    }
    public void SetPopupClose()
    {
        setpopup.SetActive(false);
    }

    public void DelPopupOpen(int slot)
    {
        deletepopup.SetActive(true);
        delpopuptext.GetComponent<Text>().text = $"세이브{slot}번 데이터를\n삭제하시겠습니까?";
    }
    public void DelPopupClose()
    {
        deletepopup.SetActive(false);
    }

    public void StartPopupOpen()
    {
        startpopup.SetActive(true);
    }

    public void StartPopupClose()
    {
        startpopup.SetActive(false);
    }


    /// <summary>
    /// Reads slots 0 to 3 and writes each slot's rich text and colour: the name, a colour from the
    /// level, and the save date and time. An empty slot gets placeholders and black.
    /// </summary>
    public void UpdateSaveSlot()
    {
        // PlayerData 배열 생성
        PlayerData[] pd = new PlayerData[4];

        for (int i = 0; i < pd.Length; i++)
        {
            // 배열 크기 체크
            if (i >= saveSlotText.Length || i >= stageSlots.Length)
            {
                Debug.LogError("saveSlotText 배열 또는 stageSlots 배열의 크기가 충분하지 않습니다.");
                return;
            }

            // PlayerData 불러오기
            pd[i] = SaveManager.Load(i);
            string slotText = $"<size=120%>save{i + 1}</size>";

            // 텍스트 컴포넌트 체크
            TextMeshProUGUI textComponent = saveSlotText[i].GetComponent<TextMeshProUGUI>();
            if (textComponent == null)
            {
                Debug.LogError($"saveSlotText[{i}]에 TextMeshProUGUI 컴포넌트가 없습니다.");
                // Skips the slot's colour as well as its text.
                continue;
            }

            if (pd[i] != null)
            {
                Debug.Log($"pd[{i}] = {pd[i].PlayerName}/{pd[i].Level}/{pd[i].lastSaveTime}");
                // The date is written yy:MM:dd with colons, and the time is written HH:mm on its
                // own line.
                slotText += $"\n<size=100%>name:</size>\n<size=90%> {pd[i].PlayerName} </size>" +
                            $"\n<size=100%>color:</size>\n<size=90%> {GetColorName(pd[i].Level)} </size>" +
                            $"\n<size=100%>date:</size>\n<size=90%> {pd[i].lastSaveTime.ToString("yy:MM:dd")}\n {pd[i].lastSaveTime.ToString("HH:mm")}</size>";
                Debug.Log($"textTime={pd[i].lastSaveTime}");

                // Image 컴포넌트 체크 및 색상 변경
                Image imageComponent = stageSlots[i].GetComponent<Image>();
                // For a level of 0 or more, GetColorName always returns a key in colorMap, so this
                // fails only when the Image is missing.
                if (imageComponent != null && colorMap.ContainsKey(GetColorName(pd[i].Level)))
                {
                    imageComponent.color = colorMap[GetColorName(pd[i].Level)];
                }
                else
                {
                    Debug.LogError($"stageSlots[{i}]에 Image 컴포넌트가 없거나 colorMap에 색상이 없습니다.");
                }
            }
            else
            {
                Debug.Log($"pd[{i}] = not save");
                slotText += "\n<size=100%>name:</size>\n<size=90%> empty</size>" +
                            "\n<size=100%>color:</size>\n<size=90%> black</size>" +
                            "\n<size=100%>date:</size>\n<size=90%> x</size>";

                // Image 컴포넌트 체크 및 기본 색상 설정
                Image imageComponent = stageSlots[i].GetComponent<Image>();
                if (imageComponent != null)
                {
                    imageComponent.color = colorMap["black"];
                }
                else
                {
                    Debug.LogError($"stageSlots[{i}]에 Image 컴포넌트가 없습니다.");
                }
            }

            // 텍스트 컴포넌트에 slotText 설정
            textComponent.text = slotText;
        }
    }

    /// <summary>
    /// Level is an index into colors: 3 gives yellow, and any level of 8 or more gives white.
    /// </summary>
    string GetColorName(int level)
    {
        if (level < colors.Length)
        {
            return colors[level];
        }
        return "white"; // 기본 색상
    }

    /// <summary>
    /// Restores the three progress fields to their starting values and leaves settings and saves
    /// alone.
    /// </summary>
    public void ResetGame()
    {
        activeSaveSlot = -1;
        playerLevel = 0;
        currentStage = -1;
    }
    /// <summary>
    /// Fills the dropdown in the order of resolutions, so dropdown and list indices match. It also
    /// fixes each slider to the range 0 to 1.
    /// </summary>
    void InitSettings()
    {
        // 해상도 드롭다운 초기화
        resolutionDropdown.ClearOptions();
        List<string> options = new List<string>();
        foreach (var res in resolutions)
        {
            options.Add($"{res.x} x {res.y}");
        }
        resolutionDropdown.AddOptions(options);
        resolutionDropdown.onValueChanged.AddListener(SetResolution);

        // 전체 화면 토글 초기화
        fullscreenToggle.onValueChanged.AddListener(SetFullscreen);
        
        // 볼륨 슬라이더 초기화
        volumeSlider.minValue = 0; // 볼륨 최소값 
        volumeSlider.maxValue = 1; // 볼륨 최대값 (1이 100%를 의미)
        volumeSlider.onValueChanged.AddListener(SetVolume);

        bgmVolumeSlider.minValue = 0; //BGM볼륨 최소값 
        bgmVolumeSlider.maxValue = 1; // BGM볼륨 최대값 (1이 100%를 의미)
        bgmVolumeSlider.onValueChanged.AddListener(SetBGMVolume);

        SfxVolumeSlider.minValue = 0; //SFX볼륨 최소값 
        SfxVolumeSlider.maxValue = 1; // SFX볼륨 최대값 (1이 100%를 의미)
        SfxVolumeSlider.onValueChanged.AddListener(SetSFXVolume);
    }

    public void LoadSettings()
    {
        // Defaults to the index of 854 × 480, which is 2.
        int savedResolutionIndex = PlayerPrefs.GetInt("ResolutionIndex", resolutions.FindIndex(res => res.x == 854 && res.y == 480));
        resolutionDropdown.value = savedResolutionIndex;
        resolutionDropdown.RefreshShownValue();
        // Resolution is applied with the toggle's current state, before the saved fullscreen flag
        // is loaded below. SetFullscreen then sets fullscreen directly.
        SetResolution(savedResolutionIndex);

        // Missing keys fall back to fullscreen on and volumes of 0.8, the same values
        // ResetSettings applies.
        bool savedFullscreen = PlayerPrefs.GetInt("Fullscreen", 1) == 1;
        fullscreenToggle.isOn = savedFullscreen;
        SetFullscreen(savedFullscreen);

        float savedVolume = PlayerPrefs.GetFloat("Volume", 0.8f);
        volumeSlider.value = savedVolume;
        SetVolume(savedVolume);

        float savedBGMVolume = PlayerPrefs.GetFloat("BGMVolume", 0.8f);
        bgmVolumeSlider.value = savedBGMVolume;
        SetBGMVolume(savedBGMVolume);

        float savedSFXVolume = PlayerPrefs.GetFloat("SFXVolume", 0.8f);
        SfxVolumeSlider.value = savedSFXVolume;
        SetSFXVolume(savedSFXVolume);
    }

    public void SetResolution(int resolutionIndex)
    {
        // resolutionIndex must lie in 0 to 4, the range of resolutions.
        Vector2Int res = resolutions[resolutionIndex];
        Screen.SetResolution(res.x, res.y, fullscreenToggle.isOn);
        PlayerPrefs.SetInt("ResolutionIndex", resolutionIndex);
        // Every setter saves PlayerPrefs at once, so a change persists without any later save.
        PlayerPrefs.Save();
    }

    public void SetFullscreen(bool isFullscreen)
    {
        Screen.fullScreen = isFullscreen;
        PlayerPrefs.SetInt("Fullscreen", isFullscreen ? 1 : 0);
        PlayerPrefs.Save();
    }

    public void SetVolume(float volume)
    {
        AudioListener.volume = volume;
        PlayerPrefs.SetFloat("Volume", volume);
        PlayerPrefs.Save();
    }

    public void SetBGMVolume(float volume)
    {
        AudioManager.Instance.SetBGMVolume(volume);
        PlayerPrefs.SetFloat("BGMVolume", volume);
        PlayerPrefs.Save();
    }
    public void SetSFXVolume(float volume)
    {
        AudioManager.Instance.SetSFXVolume(volume);
        PlayerPrefs.SetFloat("SFXVolume", volume);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Applies the defaults first and deletes the keys afterwards, because each setter writes its
    /// key. LoadSettings then falls back to these same defaults.
    /// </summary>
    public void ResetSettings()
    {
        int defaultResolutionIndex = resolutions.FindIndex(res => res.x == 854 && res.y == 480);
        resolutionDropdown.value = defaultResolutionIndex;
        SetResolution(defaultResolutionIndex);

        fullscreenToggle.isOn = true;
        SetFullscreen(true);

        volumeSlider.value = 0.8f;
        SetVolume(0.8f);

        bgmVolumeSlider.value = 0.8f;
        SetBGMVolume(0.8f);

        SfxVolumeSlider.value = 0.8f;
        SetSFXVolume(0.8f);

        PlayerPrefs.DeleteKey("ResolutionIndex");
        PlayerPrefs.DeleteKey("Fullscreen");
        PlayerPrefs.DeleteKey("Volume");
        PlayerPrefs.DeleteKey("BGMVolume");
        PlayerPrefs.DeleteKey("SFXVolume");
        PlayerPrefs.Save();
    }

    private void DeleteClonedObjects()
    {
        // FindObjectsOfType returns active objects only, and Instantiate names copies with a
        // "(Clone)" suffix. Renamed or inactive copies therefore survive.
        var allObjects = Object.FindObjectsOfType<GameObject>();
        foreach (var obj in allObjects)
        {
            // 객체의 이름이 "(Clone)"으로 끝나는지 확인
            if (obj.name.EndsWith("(Clone)"))
            {
                Destroy(obj);
            }
        }
    }
}
