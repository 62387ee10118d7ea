/*
 * Plays stage 1 through scripted input, teleports and waits, checking running, items, damage,
 * enemies, the clear and restart popups, pause, music and the debug overlay. One test also runs
 * CheckAchievements for all eight stages. PlayerBody reads the player's rigidbody, and Outline
 * reads the _Color of its sprite material, which flashes red after a hit. Use moves a pickup onto
 * the player and presses Alpha1, so the item taken into the empty first slot is used at once; its
 * callers keep the inventory empty between uses. Ingame gives direct access to the stage's
 * counters and its HP and item methods.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class StageTests : GameTest
{
    static Rigidbody2D PlayerBody => Get<Rigidbody2D>("Player");
    static Color Outline => Get<SpriteRenderer>("Player").material.GetColor("_Color");

    [Fact]
    public void ThePlayerRunsJumpsAndDives()
    {
        PlayStage1();
        Assert.True(Active("heart1") && Active("heart2") && Active("heart3"));
        Do("hold D", "wait 1", "release D");
        float x = Pos("Player").x;
        Assert.InRange(x, 5f, 7f);
        // The x position must not change in the 0.3 seconds after release, so the run stops
        // without sliding.
        Do("wait 0.3");
        Assert.Equal(x, Pos("Player").x);
        Assert.True(Ingame.DistanceTraveled >= x - 0.01);

        // Three quick presses count only two jumps. Later, at x 44 all three presses count,
        // raising the total from 2 to 5, while at x 0 in the air only one of three counts.
        Do("press Space", "wait 0.2", "press Space", "wait 0.2", "press Space");
        Assert.Equal(2, Ingame.PlayerJumpCount);
        // S in the air sets the vertical speed to -16. The S 0.3 seconds later leaves it above -1,
        // and one more press 0.3 seconds after that dives again.
        Do("press S");
        Assert.Equal(-16f, PlayerBody.velocity.y, 1);
        Do("wait 0.3", "press S");
        Assert.True(PlayerBody.velocity.y > -1f);
        Do("wait 0.3", "press S");
        Assert.Equal(-16f, PlayerBody.velocity.y, 1);

        Do("move Player 44 3", "press Space", "press Space", "press Space");
        Assert.Equal(5, Ingame.PlayerJumpCount);
        Do("move Player 0 3", "press Space", "press Space", "press Space");
        Assert.Equal(6, Ingame.PlayerJumpCount);
    }

    [Fact]
    public void ItemsFillFourSlotsAndAKeyUsesOne()
    {
        PlayStage1();
        Do("hold D", "wait 2.7", "release D");
        // After 2.7 seconds of running, items 1 to 4 fill the slots white, red, orange and yellow,
        // and item5 stays in the scene because no slot is free. Alpha2 uses the second slot, so
        // both the item 2 counter and the total become 1.
        Assert.Equal(new[] { Color.white, Color.red, new Color(1f, 0.5f, 0f), Color.yellow }, Enumerable.Range(1, 4).Select(i => Get<Image>($"itemSlot{i}").color));
        Assert.NotNull(Go("item5"));
        Do("press Alpha2");
        Assert.Equal((1, 1), (Ingame.UseItem2Count, Ingame.ItemUseCount));
        Assert.False(Get<Image>("itemSlot2").enabled);
        Assert.NotNull(Go("mobkillzone(Clone)"));
    }

    void Use(int item)
    {
        var p = Pos("Player");
        Do($"move item{item} {p.x} {p.y}", "press Alpha1");
    }

    [Fact]
    public void EachItemDoesItsOwnThing()
    {
        PlayStage1();
        // Item 1 launches the player upward, and 1.5 seconds let the player land before item 5
        // dashes about five units right.
        Use(1);
        Assert.True(PlayerBody.velocity.y > 6);
        Do("wait 1.5");
        Use(5);
        Do("wait 0.5");
        Assert.InRange(Pos("Player").x, 4.5f, 5.5f);
        Assert.Equal(1, Ingame.UsedDashItem);
        Use(3);
        // Item 3 spawns a rock one unit ahead of the player and half a unit above.
        Assert.Contains(Object.FindObjectsOfType<Rock>(), r => r.transform.position == Pos("Player") + new Vector3(1, 0.5f, 0));

        Use(4);
        Assert.True(Active("ShieldParticle"));
        // At x 56 the item 4 shield takes the hit, so the shield ends and the third heart stays.
        Do("move Player 56 0.5");
        Assert.False(Active("ShieldParticle"));
        Assert.True(Active("heart3"));
        // Item 2 clears the Slime within 0.1 seconds and counts one kill.
        Use(2);
        Do("wait 0.1");
        Assert.Null(Go("Slime"));
        Assert.Equal(1, Ingame.EnemyKillCount);

        // Item 6 is used where the turret's bullets reach, then the player steps back. Bullets
        // caught by the ice stop simulating and turn blue.
        Do("move Player 93 0.5");
        Use(6);
        Do("move Player 80 0.5", "wait 1.5");
        var frozen = Object.FindObjectsOfType<Rigidbody2D>().Where(b => b.name == "Bullet(Clone)" && !b.simulated).ToArray();
        Assert.NotEmpty(frozen);
        Assert.Equal(Color.blue, frozen[0].GetComponent<SpriteRenderer>().color);

        Do("move Player 136 0.5");
        // Item 7 moves the player from x 136 to about 139.
        Use(7);
        Do("wait 0.5");
        Assert.InRange(Pos("Player").x, 138.9f, 139.5f);

        // HP is lowered both on the player and in the stage's HP display, so item 8 has room to
        // heal one point.
        Get<PlayerController>("Player").HP = 2;
        Ingame.SetHP(2);
        Use(8);
        Assert.Equal(3, Get<PlayerController>("Player").HP);
        Assert.True(Active("heart3"));
        // One use of each item, 1 to 8, makes eight uses.
        Assert.Equal(8, Ingame.ItemUseCount);
    }

    [Fact]
    public void IceLetsEachBulletGoFiveSecondsAfterItFroze()
    {
        PlayStage1();
        // A lifetime of 20 keeps bullets from expiring on their own, so only the ice can release
        // them.
        Object.FindObjectOfType<FixedMonster>().bulletPrefab.GetComponent<Bullet>().lifeTime = 20;
        Do("move Player 93 0.5");
        Use(6);
        // The 4 second wait leaves several bullets frozen. The 6.5 seconds after it let five
        // seconds pass even for a bullet frozen at the end of the wait, so every bullet is moving
        // again.
        Do("move Player 5 0.5", "wait 4");
        System.Func<Rigidbody2D[]> frozen = () => Object.FindObjectsOfType<Rigidbody2D>().Where(b => b.name == "Bullet(Clone)" && !b.simulated).ToArray();
        Assert.True(frozen().Length > 1);
        Do("wait 6.5");
        Assert.Empty(frozen());
    }

    [Fact]
    public void TheInventoryHoldsFourAndIgnoresEmptyOrMissingSlots()
    {
        PlayStage1();
        // Four item 8 pickups fill the inventory, and a fifth is refused.
        for (int i = 0; i < 4; i++) Assert.True(Ingame.AddItem(8));
        Assert.False(Ingame.AddItem(8));
        Ingame.UseItem(1);
        // UseItem takes a zero-based index. Indexes -1 and 4 are out of range, and index 1 was
        // just emptied, so none of these uses count.
        foreach (int slot in new[] { -1, 4, 1 }) Ingame.UseItem(slot);
        Assert.Equal(1, Ingame.ItemUseCount);
        // Item 6 fills the freed index 1, shown in itemSlot2 as blue, while itemSlot3 still holds
        // item 8, which shows black.
        Assert.True(Ingame.AddItem(6));
        Assert.Equal(Color.blue, Get<Image>("itemSlot2").color);
        Assert.Equal(Color.black, Get<Image>("itemSlot3").color);
    }

    [Fact]
    public void AnItemNumberIsReadFromThePickupsName()
    {
        PlayStage1();
        // The number is read from the name. item3(Clone) still gives item 3, orange in the first
        // slot, while itemX and a bare item carry no number, so they stay in the scene and take no
        // slot.
        Go("item3").name = "item3(Clone)";
        Go("item4").name = "itemX";
        Go("item5").name = "item";
        foreach (var name in new[] { "item3(Clone)", "itemX", "item" }) Do($"move {name} 0 0.5");
        Assert.Equal(new Color(1f, 0.5f, 0f), Get<Image>("itemSlot1").color);
        Assert.Null(Go("item3(Clone)"));
        Assert.False(Get<Image>("itemSlot2").enabled);
        Assert.NotNull(Go("itemX"));
        Assert.NotNull(Go("item"));
    }

    [Fact]
    public void HeartsFollowClampedHp()
    {
        PlayStage1();
        // HP 7 shows three hearts and -2 shows none, so the display clamps to 0 through 3.
        Ingame.SetHP(7);
        Assert.True(Active("heart1") && Active("heart2") && Active("heart3"));
        Ingame.SetHP(-2);
        Assert.False(Active("heart1") || Active("heart2") || Active("heart3"));
        Ingame.SetHP(2);
        Assert.True(Active("heart2") && !Active("heart3"));
    }

    [Fact]
    public void MonstersAndBulletsHurtWithInvincibilityAndSkullsTilt()
    {
        PlayStage1();
        Do("move Player 30 0.5");
        // A z of 0.7071 is sin 45°, a quarter turn. The player is upright again at x 34, and both
        // skulls are counted.
        Assert.Equal(0.7071f, Go("Player").transform.rotation.z, 3);
        Do("move Player 34 0.5");
        Assert.Equal(Quaternion.identity, Go("Player").transform.rotation);
        Assert.Equal(2, Ingame.UsedSkul);

        // The monster at x 56 takes the third heart. The outline flashes red during the invincible
        // time that follows, and the second hit lands only after that time, 2.6 seconds in.
        Do("move Player 56 0.5", "wait 0.1");
        Assert.False(Active("heart3"));
        bool flashed = false;
        for (int i = 0; i < 10; i++) { Do("wait 0.1"); flashed |= Outline == Color.red; }
        Assert.True(flashed);
        Assert.Equal(1, Ingame.DamageTaken);
        Do("wait 1.5");
        Assert.Equal(2, Ingame.DamageTaken);

        // Three seconds by the turret at x 93 bring the third hit, which opens restartPopup and
        // stops time.
        Do("move Player 93 0.5", "wait 3");
        Assert.Equal(3, Ingame.DamageTaken);
        Assert.True(Active("restartPopup"));
        Assert.Equal(0f, Time.timeScale);
    }

    [Fact]
    public void EnemiesAndPlatformsMove()
    {
        PlayStage1();
        var names = new[] { "Slime", "Fly", "Fish", "MovingPlatform" };
        // Pos is passed as a method group, so before holds each start position in the same order
        // as names.
        var before = names.Select(Pos).ToArray();
        Do("move Player 130 3", "wait 1");
        Assert.All(names.Zip(before), p => Assert.NotEqual(p.Second, Pos(p.First)));
        Assert.True(Count("Bullet(Clone)") > 0 && Count("Bullet2(Clone)") > 0);
        Assert.True(Get<Rigidbody2D>("Rock(Clone)").velocity.x > 0);

        // FadeBlock is already fading one second in. 1.5 seconds later it turns into a trigger and
        // the player drops below y 1, and 4 seconds after that it is opaque and solid again.
        Assert.True(Get<SpriteRenderer>("FadeBlock").color.a < 1);
        Do("wait 1.5");
        Assert.True(Get<BoxCollider2D>("FadeBlock").isTrigger);
        Do("wait 1");
        Assert.True(Pos("Player").y < 1);
        Do("wait 4");
        Assert.Equal(1f, Get<SpriteRenderer>("FadeBlock").color.a);
        Assert.False(Get<BoxCollider2D>("FadeBlock").isTrigger);

        // At x 74 Fly2 dives toward the player. With the player at x 10 it moves only sideways,
        // keeping its height.
        var fly = Pos("Fly2");
        Do("move Player 74 0.5", "wait 0.3");
        Assert.True(Pos("Fly2").y < fly.y - 0.5f);
        Do("move Player 10 0.5", "wait 0.3");
        var left = Pos("Fly2");
        Do("wait 0.3");
        Assert.True(Pos("Fly2").y == left.y && Pos("Fly2").x != left.x);
    }

    [Fact]
    public void PatrolsWithoutAPositiveRangeStayPut()
    {
        Start();
        // The handler sets each range as soon as Stage1 is loaded. A range of zero or below must
        // leave each mover at its scene x.
        UnityEngine.SceneManagement.SceneManager.sceneLoaded += (scene, mode) =>
        {
            if (scene.name != "Stage1") return;
            Get<SlimeMover>("Slime").range = -2;
            Get<FlyMover>("Fly").range = 0;
            Get<FlyMover2>("Fly2").range = -1;
            Get<BlockMover>("MovingPlatform").range = -2;
        };
        Do("click startBtn", "click saveSlot1", "click startPopupStartBtn", "click st1Btn", "wait 1");
        Assert.Equal(new[] { 55f, 65f, 75f, 120f }, new[] { "Slime", "Fly", "Fly2", "MovingPlatform" }.Select(n => Pos(n).x));
    }

    [Fact]
    public void FinishSavesTheLevelAndAwardsSoulsOnce()
    {
        PlayStage1();
        // The profile's creation time is kept to show that clearing writes a newer save.
        var made = SaveManager.Load(0).lastSaveTime;
        Do("move Player 160 0.5");
        Assert.True(Active("clearPopup"));
        Assert.Equal(0f, Time.timeScale);
        Assert.Contains(AudioManager.Instance.sfxSources, s => s.oneShot?.name == "clear");
        var saved = SaveManager.Load(0);
        // A first clear of stage 1 with nothing used earns two of three souls: row 011, level 1,
        // soul count 2.
        Assert.Equal((1, 2, "011"), (saved.Level, saved.SoulCount, saved.SoulStages[0]));
        Assert.True(saved.lastSaveTime > made);

        Do("click clearRestartBtn");
        Assert.False(Active("clearPopup"));
        Assert.Equal((1f, 0f), (Time.timeScale, Pos("Player").x));
        // The second clear after restarting must not pay the same souls again, so the count stays
        // 2.
        Do("move Player 160 0.5", "click clearExitBtn");
        Assert.True(Active("st2Btn"));
        Assert.Null(Go("Player"));
        Assert.Equal(2, SaveManager.Load(0).SoulCount);
    }

    [Fact]
    public void EachStageRowOfTheSoulMatrixIsAwardedOnce()
    {
        PlayStage1();
        // expected holds each stage's row with all counters at zero. earnAll sets the counters
        // that complete that row; for stage 5, 010 needs 10 dashes and 3 hits.
        var expected = new[] { "011", "001", "101", "111", "010", "111", "011", "111" };
        System.Action<IngameController>[] earnAll =
        {
            c => c.ItemUseCount = 10, c => { c.ItemUseCount = 3; c.EnemyKillCount = 3; }, c => c.EnemyKillCount = 3,
            c => { }, c => { c.UsedDashItem = 10; c.DamageTaken = 3; }, c => { }, c => c.UsedSkul = 5, c => { }
        };
        for (int stage = 1; stage <= 8; stage++)
        {
            var ingame = Ingame;
            ingame.ItemUseCount = ingame.EnemyKillCount = ingame.UsedDashItem = ingame.DamageTaken = ingame.UsedSkul = 0;
            // currentStage chooses which row CheckAchievements judges.
            GameManager.Instance.currentStage = stage;
            ingame.CheckAchievements();
            var data = SaveManager.Load(0);
            Assert.Equal(expected[stage - 1], data.SoulStages[stage - 1]);
            earnAll[stage - 1](ingame);
            // A second call must not pay a finished row again, so the total grows by exactly three
            // per stage: 3, 6, up to 24.
            ingame.CheckAchievements();
            ingame.CheckAchievements();
            Assert.Equal("111", SaveManager.Load(0).SoulStages[stage - 1]);
            Assert.Equal(3 * stage, SaveManager.Load(0).SoulCount);
        }
    }

    [Fact]
    public void PauseDeathAndRestart()
    {
        PlayStage1();
        Do("press Escape");
        Assert.Equal(0f, Time.timeScale);
        Assert.True(Active("pauseMenu"));
        // Input is ignored while time is stopped, so holding D leaves the player at x 0.
        Do("hold D", "wait 0.5", "release D");
        Assert.Equal(0f, Pos("Player").x);
        Do("press Escape");
        Assert.Equal(1f, Time.timeScale);
        Assert.False(Active("pauseMenu"));
        Do("press Escape", "click PauseOffButton");
        Assert.Equal(1f, Time.timeScale);
        Assert.False(Active("pauseMenu"));

        // restartBtn restarts with time running and the player back at x 0, while restartExitBtn
        // leaves for level select.
        Do("move Player -20 0.5");
        Assert.True(Active("restartPopup"));
        Do("click restartBtn");
        Assert.False(Active("restartPopup"));
        Assert.Equal((1f, 0f), (Time.timeScale, Pos("Player").x));
        Do("move Player -20 0.5", "click restartExitBtn");
        Assert.True(Active("st1Btn"));
        Assert.Null(Go("Player"));
        // Exiting from pause must set the time scale back to 1 for the menus.
        Do("click st1Btn", "press Escape", "click PauseExitButton");
        Assert.True(Active("st1Btn"));
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void EachSceneHasItsMusicAndEffectsGetMoreSources()
    {
        // Level 8 opens all eight stage buttons. The stored SFX volume of 0.5 must reach every
        // effect source.
        PlayerPrefs.SetFloat("SFXVolume", 0.5f);
        SaveSlot1(8, 0);
        Start();
        var audio = AudioManager.Instance;
        Assert.Equal(("main", true, true), (audio.bgmSource.clip.name, audio.bgmSource.loop, audio.bgmSource.isPlaying));
        Do("click startBtn", "click saveSlot1");
        string[] music = { "1-black", "2-red", "3-orange", "4-yellow", "5-green", "6-blue", "7-purple", "8-white1" };
        for (int stage = 1; stage <= 8; stage++)
        {
            Do($"click st{stage}Btn");
            Assert.Equal(music[stage - 1], audio.bgmSource.clip.name);
            Do("press Escape", "click PauseExitButton");
            Assert.Equal("main", audio.bgmSource.clip.name);
        }

        Do("wait 1.1");
        // Calling PlaySFX once more than there are sources adds exactly one source. After another
        // 1.1 seconds, jump2 reuses a free source, so the count does not grow.
        int sources = audio.sfxSources.Count;
        for (int i = 0; i <= sources; i++) audio.PlaySFX("jump1");
        Assert.Equal(sources + 1, audio.sfxSources.Count);
        Assert.All(audio.sfxSources, s => Assert.Equal(("jump1", 0.5f), (s.oneShot?.name, s.volume)));
        Do("wait 1.1");
        audio.PlaySFX("jump2");
        Assert.Equal(sources + 1, audio.sfxSources.Count);
    }

    [Fact]
    public void TheDebugOverlayShowsLiveState()
    {
        Start();
        Do("press BackQuote");
        // The overlay shows -1 for slot and stage before a slot is chosen. Inside a stage it adds
        // the in-game stats, and the jump line updates as the player jumps.
        Assert.Equal("activeSlot: -1\nplayerLv: 0\ncurrentStage: -1", Get<TextMeshProUGUI>("debugText").text);
        Do("click startBtn", "click saveSlot1", "click startPopupStartBtn", "click st1Btn", "wait 0.1");
        Assert.StartsWith("activeSlot: 1\nplayerLv: 0\ncurrentStage: 1\n--- Ingame Stats ---\n점프횟수: 0", Get<TextMeshProUGUI>("debugText").text);
        Do("press Space", "wait 0.1");
        Assert.Contains("점프횟수: 1", Get<TextMeshProUGUI>("debugText").text);
        Do("press BackQuote");
        Assert.False(Active("debugText"));
    }
}
