/*
 * An empty slot makes SaveLoad return null, yet it stores a default test profile, which the next
 * call returns.
 */
using Xunit;

public class SaveTests : GameTest
{
    [Fact]
    public void SaveLoadMakesADefaultProfileOnAnEmptySlot()
    {
        Assert.Null(SaveController.SaveLoad(2));
        Assert.Equal(("test", 0), (SaveController.myplayerData.PlayerName, SaveController.myplayerData.Level));
        Assert.Equal("test", SaveController.SaveLoad(2).PlayerName);
    }
}
