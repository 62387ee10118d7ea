/*
 * Routes every UI button click to an action chosen by the clicked object's name: selecting,
 * deleting and creating saves, settings popups, entering a stage, restarting, exiting and pausing.
 * A click sound plays first, and an IngameController is looked up only when the most recently
 * loaded scene is a stage. Save slots are kept 1-based in GameManager.activeSaveSlot and converted
 * to 0-based indexes for SaveManager. Scenes are loaded and unloaded additively, and the main
 * scene object is shown again when leaving level select.
 */
using UnityEngine.SceneManagement;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using System;
using System.Linq;

public class ButtonController : MonoBehaviour
{
    private IngameController ingameController;
    public void OnClick()
    {
        GameManager gameManager = GameManager.Instance;

        // 버튼 클릭 효과음 추가
        AudioManager.Instance.PlaySFX("button_click");

        int slotIndex;
        // The object's name is the command key, so renaming a button in the scene changes what it
        // does. Unknown names fall through to the default log.
        string buttonName = gameObject.name;
        Debug.Log(buttonName + "버튼이 클릭되었습니다!");

        // 마지막으로 로드된 씬의 이름을 추출
        string currentSceneName = SceneManager.GetSceneAt(SceneManager.sceneCount - 1).name;
        Debug.Log("currentSceneName: " + currentSceneName);

        if (currentSceneName.StartsWith("Stage"))
        {
            // IngameController 컴포넌트를 게임오브젝트에서 찾음
            ingameController = FindObjectOfType<IngameController>();
            if (ingameController == null)
            {
                Debug.LogWarning("IngameController를 찾을 수 없습니다.");
            }
        }

        // switch문으로 버튼별 기능 정의
        switch (buttonName)
        {
            case "startBtn":
                gameManager.SavePopupOpen();
                break;

            case "saveTitleBarExitBtn":
                gameManager.SavePopupClose();
                break;

            case "setBtn":
                gameManager.LoadSettings();
                gameManager.SetPopupOpen();
                break;
            
            case "settingResetButton":
                // Settings are reset and then reloaded so the open popup shows the restored
                // values.
                gameManager.ResetSettings();
                gameManager.LoadSettings();
                break;
                
            case "setTitleBarExitBtn":
                gameManager.SetPopupClose();
                break;

            case "saveSlot1":
            case "saveSlot2":
            case "saveSlot3":
            case "saveSlot4":
                //해당 슬롯 번호를 게임 매니저에 저장 후
                gameManager.activeSaveSlot = int.Parse(buttonName.Substring(8, 1));
                slotIndex = gameManager.activeSaveSlot;
                Debug.Log($"loadslot={slotIndex}");
                // HasSave takes the 0-based index, so slot 3 checks index 2. An existing save goes
                // straight to level select, while an empty slot opens the start popup.
                if (SaveManager.HasSave(slotIndex - 1))
                {
                        gameManager.SavePopupClose();
                        gameManager.LoadSceneAdditively("LevelSelect");
                        //레벨선택창으로 전환
                }
                else
                {
                    // 세이브 파일이 없으면 시작 팝업창 그 후의 초기화 이벤트는 startPopupStartBtn에서 수행
                    gameManager.StartPopupOpen();
                }
                break;

            case "saveSlot1Btn":
            case "saveSlot2Btn":
            case "saveSlot3Btn":
            case "saveSlot4Btn":
                // 팝업창 오픈
                gameManager.activeSaveSlot = int.Parse(buttonName.Substring(8, 1));
                slotIndex = gameManager.activeSaveSlot;
                Debug.Log($"s_activeSaveSlot:{slotIndex}");
                // These buttons only choose the slot and open the delete confirmation; the
                // deletion itself happens on the popup's delete button.
                gameManager.DelPopupOpen(slotIndex);
                break;

            case "deletePupupDeleteBtn":

                // 세이브 파일 삭제
                // 삭제 후 팝업창 끄고 UpdateSaveSlot();
                slotIndex = gameManager.activeSaveSlot;
                Debug.Log($"d_delslot:{gameManager.activeSaveSlot}");
                // -1 means no slot is selected, so the delete does nothing without a chosen slot.
                // After deleting, the slot is set back to -1 and the slot list is refreshed.
                if (slotIndex != -1)
                {
                    SaveManager.Delete(slotIndex - 1);
                    gameManager.activeSaveSlot = -1; //원상복구해 줌.
                    gameManager.DelPopupClose();
                    gameManager.UpdateSaveSlot();
                }
                break;

            case "deletePopupCancelBtn":
                gameManager.DelPopupClose();
                break;

            case "startPopupStartBtn":
                Debug.Log("!!!!!!!!!");
                Debug.Log($"sp_activeSaveSlot:{gameManager.activeSaveSlot}");
                Debug.Log("sp_sartname?:" + gameManager.startname.text);
                Debug.Log("!!!!!!!!!");
                // PlayerData 초기화(새로 만들고 ->닉네임과 Level 데이터 추가)
                // SaveManager의 Save를 사용해서 저장.
                // 이후 레벨선택 팝업창으로 Additive.
                slotIndex = gameManager.activeSaveSlot - 1;
                // The new save holds the typed name with level 0; for example, slot 2 writes to
                // index 1.
                PlayerData playerData = new PlayerData(gameManager.startname.text, 0);
                SaveManager.Save(slotIndex, playerData);

                // The name field is set back to "Iris", ready for the next new game.
                gameManager.startname.text = "Iris";
                gameManager.StartPopupClose();
                gameManager.SavePopupClose();
                gameManager.LoadSceneAdditively("LevelSelect");
                break;

            case "startPopupCancelBtn":
                gameManager.StartPopupClose();
                break;

            case "quitBtn":
                Application.Quit(); // 게임 종료
                break;

            case "backBtn":
                gameManager.ResetGame();
                // Resets game state, removes level select, and shows the main scene object again.
                SceneManager.UnloadSceneAsync("LevelSelect");
                gameManager.mainscene.SetActive(true);
                break;

            case "st1Btn":
            case "st2Btn":
            case "st3Btn":
            case "st4Btn":
            case "st5Btn":
            case "st6Btn":
            case "st7Btn":
            case "st8Btn":
                // 인게임 스테이지 진입
                // bgm변경
                Debug.Log("Attempting to parse button name: " + buttonName);
                Debug.Log("SubStr: " + buttonName.Substring(2, 1));
                // "st" is two characters long, so Substring(2, 1) is the stage digit: "st5Btn"
                // gives 5 and the scene "Stage5".
                if (int.TryParse(buttonName.Substring(2, 1), out int indexOfStage))
                {
                    gameManager.currentStage = indexOfStage;
                    string sceneName = "Stage" + gameManager.currentStage.ToString();

                    // 레벨선택창 Unload 후 해당 스테이지 Additive
                    SceneManager.UnloadSceneAsync("LevelSelect");
                    SceneManager.LoadScene(sceneName, LoadSceneMode.Additive);
                    // Stage 8 starts on its first track; BossController.GameStart later switches
                    // to "8-white2".
                    switch (indexOfStage)
                    {
                        case 1:
                            AudioManager.Instance.PlayBGM("1-black"); // stage1
                            break;
                        case 2:
                            AudioManager.Instance.PlayBGM("2-red"); // stage2
                            break;
                        case 3:
                            AudioManager.Instance.PlayBGM("3-orange"); // stage3
                            break;
                        case 4:
                            AudioManager.Instance.PlayBGM("4-yellow"); // stage4
                            break;
                        case 5:
                            AudioManager.Instance.PlayBGM("5-green"); // stage5
                            break;
                        case 6:
                            AudioManager.Instance.PlayBGM("6-blue"); // stage6
                            break;
                        case 7:
                            AudioManager.Instance.PlayBGM("7-purple"); // stage7
                            break;
                        case 8:
                            AudioManager.Instance.PlayBGM("8-white1"); // stage8(1)
                            break;
                    }
                    Debug.Log(sceneName + " 씬으로 이동합니다.");
                }
                else
                {
                    Debug.LogError("Failed to parse stage number from button name: " + buttonName);
                }
                break;

            case "clearRestartBtn":
                // Time is put back to normal speed so the reloaded stage runs normally, whatever
                // the scale was.
                Time.timeScale = 1f;

                // 클리어 창 해제
                // 현재 스테이지 리셋 후 다시 하기
                // 이후 Additive..
                string currentStageName = "Stage" + gameManager.currentStage.ToString();
                SceneManager.UnloadSceneAsync(currentStageName);
                // Restarting unloads the stage and loads a fresh copy under the same name.
                SceneManager.LoadScene(currentStageName, LoadSceneMode.Additive);
                break;

            case "restartBtn":
                // On stage 8 the first track is restored, because the boss phase may have switched
                // to its second track.
                if (gameManager.currentStage == 8)
                {
                    AudioManager.Instance.PlayBGM("8-white1"); // stage8(1)
                }

                Time.timeScale = 1f;
                
                // pause창 해제
                // 현재 스테이지 리셋
                // 이후 Additive..
                string restartStageName = "Stage" + gameManager.currentStage.ToString();
                SceneManager.UnloadSceneAsync(restartStageName);
                SceneManager.LoadScene(restartStageName, LoadSceneMode.Additive);
                break;

            case "clearExitBtn":
                Time.timeScale = 1f;

                // 클리어 창 해제
                // 레벨선택창 초기 파라미터로 Additive
                AudioManager.Instance.PlayBGM("main"); // main
                // Level select is added before the stage is unloaded, so the main scene underneath
                // stays loaded throughout.
                SceneManager.LoadSceneAsync("LevelSelect", LoadSceneMode.Additive);
                Debug.Log("Finish line reached. Returning to stage selection.");
                SceneManager.UnloadSceneAsync("Stage" + gameManager.currentStage.ToString());
                break;

            case "restartExitBtn":
                Time.timeScale = 1f;

                // pause창 해제
                // 레벨선택창 초기 파라미터로 Additive
                AudioManager.Instance.PlayBGM("main"); // main
                SceneManager.LoadSceneAsync("LevelSelect", LoadSceneMode.Additive);
                Debug.Log("Finish line reached. Returning to stage selection.");
                SceneManager.UnloadSceneAsync("Stage" + gameManager.currentStage.ToString());
                break;

            case "PauseExitButton":
                Time.timeScale = 1f;

                // pause창 해제
                // 레벨선택창 초기 파라미터로 Additive
                AudioManager.Instance.PlayBGM("main"); // main
                // The pause toggle is called before switching scenes, using the controller found
                // at the start of OnClick.
                ingameController.TogglePause();
                SceneManager.LoadSceneAsync("LevelSelect", LoadSceneMode.Additive);
                Debug.Log("Finish line reached. Returning to stage selection.");
                SceneManager.UnloadSceneAsync("Stage" + gameManager.currentStage.ToString());
                break;

            case "PauseOffButton":
                // Resuming uses the same toggle as the pause-exit path, without any scene change.
                ingameController.TogglePause();
                break;

            default:
                Debug.Log(buttonName + "버튼은 없는 버튼입니다.");
                break;
        }
    }
}
