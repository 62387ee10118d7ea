/*
 * Drives the title menu, save popups, settings and level select by clicking buttons and typing or
 * setting values. It then checks the visible controls and what SaveManager, GameManager, the
 * screen and the audio hold. On screen slots are numbered from 1, but SaveManager.Load and HasSave
 * take a zero-based index, while GameManager.activeSaveSlot keeps the one-based number and -1 when
 * no slot is chosen. Several tests call Start a second time to show that profiles and settings
 * come back after the program starts again.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests : GameTest
{
    [Fact]
    public void NewGameSavesTheNamedProfileAndOpensLevelSelect()
    {
        Start();
        Do("click startBtn");
        Assert.True(Active("savepopup"));
        Assert.Contains("empty", Get<TextMeshProUGUI>("saveSlotText1").text);
        // Cancelling closes the name popup without saving, so the next click on saveSlot1 opens
        // the name popup again.
        Do("click saveSlot1", "click startPopupCancelBtn");
        Assert.False(Active("startpopup"));
        Do("click saveSlot1", "type startname Mina", "click startPopupStartBtn");

        var saved = SaveManager.Load(0);
        Assert.Equal(("Mina", 0, 0), (saved.PlayerName, saved.Level, saved.SoulCount));
        // A new profile has one three-character row per stage, all of them 000.
        Assert.Equal(new[] { "000", "000", "000", "000", "000", "000", "000", "000" }, saved.SoulStages);
        Assert.True(Active("st1Btn"));
        Assert.False(Active("savepopup"));

        Do("click backBtn", "click startBtn");
        Assert.Contains("Mina", Get<TextMeshProUGUI>("saveSlotText1").text);
        Assert.Equal(Color.black, Get<Image>("saveSlot1").color);
        Do("click saveTitleBarExitBtn");
        Assert.False(Active("savepopup"));
    }

    [Fact]
    public void ASavedSlotContinuesAfterTheProgramStartsAgain()
    {
        Start();
        Do("click startBtn", "click saveSlot2", "click startPopupStartBtn");
        Start();
        // Slot 2 already holds a profile after the restart, so the click goes straight to level
        // select and skips the name popup.
        Do("click startBtn", "click saveSlot2");
        Assert.True(Active("st1Btn"));
        Assert.False(Active("startpopup"));
        Assert.Equal(2, GameManager.Instance.activeSaveSlot);
    }

    [Fact]
    public void DeleteAsksFirstAndEmptiesTheSlot()
    {
        Start();
        Do("click startBtn", "click saveSlot3", "click startPopupStartBtn", "click backBtn", "click startBtn");
        Do("click saveSlot3Btn");
        Assert.Equal("세이브3번 데이터를\n삭제하시겠습니까?", Get<Text>("delpopuptext").text);
        Do("click deletePopupCancelBtn");
        // Cancel keeps the save. Index 2 is slot 3.
        Assert.True(SaveManager.HasSave(2));
        Do("click saveSlot3Btn", "click deletePupupDeleteBtn");
        Assert.False(SaveManager.HasSave(2));
        Assert.False(Active("deletepopup"));
        Assert.Contains("empty", Get<TextMeshProUGUI>("saveSlotText3").text);
    }

    [Fact]
    public void SettingsApplyAreStoredAndResetToDefaults()
    {
        Start();
        // No apply button is clicked, so each change must be stored as it is made for the second
        // Start to restore it.
        Do("click setBtn", "set resolutionDropdown 0", "set fullscreenToggle false", "set volumeSlider 0.3", "set bgmVolumeSlider 0.5", "set SfxVolumeSlider 0.2");
        Start();
        Assert.Equal((1920, 1080, false), (Screen.width, Screen.height, Screen.fullScreen));
        Assert.Equal(0.3f, AudioListener.volume);
        Assert.Equal(0.5f, AudioManager.Instance.bgmSource.volume);
        Assert.All(AudioManager.Instance.sfxSources, s => Assert.Equal(0.2f, s.volume));
        // Dropdown index 0 is the 1920 by 1080 entry. Reset goes back to 854 by 480, windowed off,
        // with all volumes at 0.8.
        Assert.Equal(0, Get<TMP_Dropdown>("resolutionDropdown").value);
        var background = Get<RectTransform>("background").sizeDelta;
        Assert.Equal(192f, background.x, 2);
        Assert.Equal(108f, background.y, 2);

        Do("click setBtn", "click settingResetButton");
        Assert.Equal((854, 480, true), (Screen.width, Screen.height, Screen.fullScreen));
        Assert.Equal((0.8f, 0.8f), (AudioListener.volume, AudioManager.Instance.bgmSource.volume));
        Assert.Equal(0.8f, Get<Slider>("SfxVolumeSlider").value);
    }

    [Fact]
    public void LevelSelectShowsStagesAndSoulsAndGoesBack()
    {
        SaveSlot1(3, 6, "111", "111", "000", "000", "000", "000", "000", "000");
        Start();
        Do("click startBtn", "click saveSlot1");
        // At level 3, stages 1 to 3 are shown. Stage 2's row 111 gives it 3 souls, and the total
        // counts all six ones across the rows.
        Assert.True(Active("st1Btn") && Active("st2Btn") && Active("st3Btn"));
        Assert.False(Active("st4Btn"));
        Assert.Equal("획득한 영혼:\n3", Get<TextMeshProUGUI>("TotalSoulText2").text);
        Assert.Equal("획득한 총 영혼:\n6", Get<TextMeshProUGUI>("myTotalSoulText").text);

        Do("click backBtn");
        Assert.True(Active("startBtn"));
        // Back unloads level select, so its buttons no longer exist rather than being hidden.
        Assert.Null(Go("st1Btn"));
        Assert.Equal((-1, 0, -1), (GameManager.Instance.activeSaveSlot, GameManager.Instance.playerLevel, GameManager.Instance.currentStage));

        Do("click startBtn", "click saveSlot2");
        // Slot 2 is empty here, so the click opens the name popup instead of level select. Loading
        // the scene by hand and running one frame shows that an empty profile unlocks only stage
        // 1.
        GameManager.Instance.LoadSceneAdditively("LevelSelect");
        host.Frames(1);
        Assert.True(Active("st1Btn") && !Active("st2Btn"));
    }

    [Fact]
    public void StageButtonsFollowTheLevelAndItsSoulRequirement()
    {
        Start();
        // (level, souls, highest stage shown)
        var cases = new[] { (0, 0, 1), (1, 1, 1), (1, 2, 2), (3, 7, 4), (6, 16, 6), (6, 17, 7), (7, 19, 7), (7, 20, 8), (8, 0, 8) };
        // The cases show that stage n+1 needs level n and enough souls. Level 1 with 1 soul stops
        // at stage 1, but 2 souls open stage 2. Level 6 needs 17 souls for stage 7, and level 7
        // needs 20 for stage 8. At level 8 all eight stages show even with 0 souls.
        foreach (var (level, souls, highest) in cases)
        {
            SaveSlot1(level, souls);
            Do("click startBtn", "click saveSlot1");
            for (int stage = 1; stage <= 8; stage++)
                Assert.True(Active($"st{stage}Btn") == (stage <= highest), $"level {level}, {souls} souls: st{stage}Btn");
            // Each case returns to the title, so the next click on saveSlot1 opens level select
            // for the new save.
            Do("click backBtn");
        }
    }

    [Fact]
    public void QuitEndsTheProgram()
    {
        Start();
        Do("click quitBtn");
        Assert.True(host.Ended);
    }
}
