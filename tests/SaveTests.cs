using System;
using UnityEngine;
using Xunit;

public class SaveTests : GameTest
{
    [Fact]
    public void ASavedProfileComesBackWholeFromTheFile()
    {
        var data = new PlayerData("Mina", 4, 7, new[] { "111", "101", "100", "000", "000", "000", "000", "000" });
        SaveManager.Save(1, data);
        Engine.Reset();
        var loaded = SaveManager.Load(1);
        Assert.Equal(("Mina", 4, 7), (loaded.PlayerName, loaded.Level, loaded.SoulCount));
        Assert.Equal(data.SoulStages, loaded.SoulStages);
        Assert.Equal(data.lastSaveTime, loaded.lastSaveTime);
    }

    [Fact]
    public void HasSaveAndDeleteOnAPresentAndAnAbsentSlot()
    {
        SaveManager.Save(0, new PlayerData("Iris", 0));
        Assert.True(SaveManager.HasSave(0));
        Assert.False(SaveManager.HasSave(3));
        SaveManager.Delete(3);
        Assert.True(SaveManager.HasSave(0));
        SaveManager.Delete(0);
        Engine.Reset();
        Assert.False(SaveManager.HasSave(0));
        Assert.Null(SaveManager.Load(0));
    }

    [Fact]
    public void SaveLoadMakesADefaultProfileOnAnEmptySlot()
    {
        Assert.Null(SaveController.SaveLoad(2));
        Assert.Equal(("test", 0), (SaveController.myplayerData.PlayerName, SaveController.myplayerData.Level));
        Assert.Equal("test", SaveController.SaveLoad(2).PlayerName);
    }

    [Fact]
    public void DeleteWithNoSlotChosenDoesNothing()
    {
        SaveSlot1(2, 3);
        Start();
        Do("click startBtn", "click saveSlot1Btn", "click deletePupupDeleteBtn", "click deletePupupDeleteBtn");
        Assert.False(SaveManager.HasSave(0));
        Assert.False(Active("deletepopup"));
        SaveSlot1(2, 3);
        Do("click saveSlot1Btn");
        GameManager.Instance.activeSaveSlot = -1;
        Do("click deletePupupDeleteBtn");
        Assert.True(SaveManager.HasSave(0));
        Assert.True(Active("deletepopup"));
    }
}
