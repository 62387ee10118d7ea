/*
 * Plays the final stage from a prepared save. EnterBossStage writes slot 1 at level 7 with 20
 * souls and the given stage rows, then clicks through the menus into stage 8. Both tests then
 * drive the fight with timed Do steps and check the music, the boss timer, the spawned waves and
 * the saved profile. Clones counts only objects whose names end in (Clone), which are the copies
 * the stage has instantiated, further filtered by the given test.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class BossTests : GameTest
{
    void EnterBossStage()
    {
        SaveSlot1(7, 20, "111", "111", "111", "111", "111", "111", "011", "000");
        Start();
        Do("click startBtn", "click saveSlot1", "click st8Btn");
    }

    static int Clones(System.Func<GameObject, bool> which) =>
        Object.FindObjectsOfType<GameObject>().Count(g => g.name.EndsWith("(Clone)") && which(g));

    [Fact]
    public void TheFightRunsToTheCreditsAndSaves()
    {
        EnterBossStage();
        Assert.Equal("8-white1", AudioManager.Instance.bgmSource.clip.name);
        // Moving left first switches from the first to the second boss track. The move right and
        // the 2.1 second wait then reach the point that swaps BossPoint for Boss.
        Do("move Player -6 0.5");
        Assert.Equal("8-white2", AudioManager.Instance.bgmSource.clip.name);
        Do("move Player 20 0.5", "wait 2.1");
        Assert.False(Active("BossPoint"));
        Assert.True(Active("Boss"));
        Do("wait 180.5");
        Assert.Equal("Clear!", Get<TextMeshProUGUI>("BossTimer").text);
        var special = Pos("specialMonster1");
        // Once the timer reads Clear!, touching the special monster must cost no damage.
        Do($"move Player {special.x} {special.y}", "wait 0.2");
        Assert.Equal(0, Ingame.DamageTaken);

        Do("wait 4.2");
        Assert.Equal(1f, Get<Image>("blackoutPanel").color.a);
        Assert.False(Active("Boss"));
        Assert.Equal("Credits\n\nThank you, Iris!", Get<TextMeshProUGUI>("creditsText").text);
        // Load takes a zero-based index, so 0 is slot 1. The eighth row goes from 000 to 111, so
        // the soul count rises from 20 to 23.
        var saved = SaveManager.Load(0);
        Assert.Equal((8, 23, "111"), (saved.Level, saved.SoulCount, saved.SoulStages[7]));

        Do("wait 20");
        Assert.True(Active("st8Btn"));
        Assert.Null(Go("BossController"));
        Assert.Equal("main", AudioManager.Instance.bgmSource.clip.name);
    }

    [Fact]
    public void TheTimerBringsEachWaveInTurn()
    {
        EnterBossStage();
        // Nothing from the first wave exists after the 9.4 second wait, and one second later there
        // are two items and two monsters. Each pair of waits brackets the moment a wave arrives.
        Do("move Player -6 0.5", "move Player 20 0.5", "wait 9.4");
        Assert.Equal(0, Clones(g => g.CompareTag("item") || g.CompareTag("Monster")));
        Do("wait 1");
        Assert.Equal((2, 2), (Clones(g => g.CompareTag("item")), Clones(g => g.CompareTag("Monster"))));
        Do("wait 2");
        Assert.Equal(1, Clones(g => g.name == "item2(Clone)" && g.transform.position == new Vector3(4.5f, 0.5f, 0)));
        Assert.True(Active("handroad1") || Active("handroad2"));

        Do("wait 58.5");
        Assert.Equal("01:51", Get<TextMeshProUGUI>("BossTimer").text);
        Assert.Equal(0, Clones(g => g.name == "Tower(Clone)"));
        Do("wait 1.5");
        // The tower arrives between the 01:51 reading and 1.5 seconds later. Single also fails if
        // more than one tower has spawned.
        var tower = Object.FindObjectsOfType<FixedMonster>().Single(t => t.name == "Tower(Clone)");
        Assert.True(tower.GetComponent<SpriteRenderer>().flipX);
        Assert.Equal(3f, tower.fireRate);
        Assert.True(Active("handroad3"));

        Do("wait 49.5");
        Assert.False(Active("specialMonster1"));
        Do("wait 1");
        Assert.True(Active("specialMonster1") && Active("specialMonster2"));
    }
}
