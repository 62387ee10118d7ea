/*
 * Builds every scene and prefab the game scripts expect, as plain objects with names, tags,
 * layers, colliders and wired fields. Register names the layers and builds the shared prefabs once
 * through Engine.BuildAssets. It then maps each scene name to a builder, which the engine runs
 * when that scene loads. The prefabs are kept in static fields, so the scene builders hand the
 * same instances to IngameController, BossController, towers and spawners. Small helpers fix the
 * common shapes, so the positions, tags and collider sizes in the builders read as the stage
 * layout.
 */
using System.Collections.Generic;
using System.Reflection;
using TMPro;
using TMPro.Examples;
using UnityEngine;
using UnityEngine.UI;

namespace Play
{
    /// <summary>
    /// The scenes and prefabs the scripts look up, bind or need, built as the editor's scene files
    /// would hold them: names, tags, layers, components and inspector wiring. No art: sprites and
    /// clips are blank placeholders.
    /// </summary>
    public static class Scenes
    {
        /// <summary>
        /// Clip names in AudioManager order: MainScene turns each array into clips with the same
        /// index and name. Moving an entry therefore changes which clip that index plays.
        /// </summary>
        public static readonly string[] Bgm = { "main", "1-black", "2-red", "3-orange", "4-yellow", "5-green", "6-blue", "7-purple", "8-white1", "8-white2" };
        public static readonly string[] Sfx = { "button_click", "item1", "item2", "jump1", "jump2", "dead", "skul", "clear", "damage" };

        /// <summary>
        /// Prefab instances built by Prefabs and shared by every scene builder. Each Register call
        /// replaces them with new ones.
        /// </summary>
        static GameObject bullet, bullet2, rock, ice, item7, killZone, tower;
        static GameObject[] particles, items, monsters;

        public static void Register()
        {
            // The project's layers, as its tag manager names them.
            LayerMask.SetLayerName(6, "TileMapGround");
            LayerMask.SetLayerName(7, "killmob");
            LayerMask.SetLayerName(8, "mobkillzone");
            // The layer names above must be set before this call, because Prefabs looks up the
            // mobkillzone layer by name.
            Engine.BuildAssets(Prefabs);
            Engine.SceneBuilders["Main"] = MainScene;
            Engine.SceneBuilders["LevelSelect"] = LevelSelect;
            // Stage1 to Stage7 share one builder, so all seven load the same layout.
            for (int i = 1; i <= 7; i++) Engine.SceneBuilders["Stage" + i] = Stage;
            Engine.SceneBuilders["Stage8"] = Stage8;
            Engine.SceneBuilders["DropdownSample"] = DropdownSampleScene;
        }

        /// <summary>
        /// The parent is set before localPosition, so x and y are relative to the parent, or world
        /// coordinates when there is none.
        /// </summary>
        static GameObject Make(string name, Transform parent = null, float x = 0, float y = 0, bool active = true, string tag = null)
        {
            var g = new GameObject(name);
            if (parent != null) g.transform.SetParent(parent);
            g.transform.localPosition = new Vector3(x, y, 0);
            if (tag != null) g.tag = tag;
            if (!active) g.SetActive(false);
            return g;
        }

        static GameObject Sprite(string name, Transform parent = null, float x = 0, float y = 0, bool active = true, string tag = null)
        {
            var g = Make(name, parent, x, y, active, tag);
            g.AddComponent<SpriteRenderer>().sprite = new Sprite { name = name };
            return g;
        }

        static BoxCollider2D Box(GameObject g, float w, float h, bool trigger)
        {
            var box = g.AddComponent<BoxCollider2D>();
            box.size = new Vector2(w, h);
            box.isTrigger = trigger;
            return box;
        }

        static Rigidbody2D Body(GameObject g, float gravityScale)
        {
            var body = g.AddComponent<Rigidbody2D>();
            body.gravityScale = gravityScale;
            return body;
        }

        // Every menu button calls its ButtonController.OnClick, as wired in the inspector.
        static GameObject Button(string name, Transform parent)
        {
            var g = Make(name, parent);
            var controller = g.AddComponent<ButtonController>();
            // This way the host's click command, which invokes onClick, reaches the controller's
            // OnClick.
            g.AddComponent<Button>().onClick.AddListener(controller.OnClick);
            return g;
        }

        static TextMeshProUGUI Label(string name, Transform parent, string text = "", bool active = true)
        {
            var t = Make(name, parent, active: active).AddComponent<TextMeshProUGUI>();
            t.text = text;
            return t;
        }

        static AudioClip[] Clips(string[] names)
        {
            var clips = new AudioClip[names.Length];
            // Each placeholder clip is 44100 samples of one channel at 44100 Hz, so one second
            // long, and is named after its array entry.
            for (int i = 0; i < names.Length; i++) clips[i] = AudioClip.Create(names[i], 44100, 1, 44100, false);
            return clips;
        }

        static void Prefabs()
        {
            particles = new GameObject[7];
            // Seven empty objects named particle1 to particle7. Item7 gets the seventh, and every
            // IngameController gets the whole array.
            for (int i = 0; i < 7; i++) particles[i] = Make($"particle{i + 1}");

            bullet = Sprite("Bullet", tag: "Bullet");
            bullet.AddComponent<Bullet>();
            Body(bullet, 0);
            Box(bullet, 0.3f, 0.3f, true);
            bullet2 = Sprite("Bullet2", tag: "Bullet");
            bullet2.AddComponent<Bullet2>();
            Body(bullet2, 0);
            Box(bullet2, 0.3f, 0.3f, true);

            rock = Make("Rock");
            rock.AddComponent<Rock>();
            Body(rock, 1);
            Box(rock, 1, 1, false);

            ice = Make("Ice");
            ice.AddComponent<IceEffect>();
            Box(ice, 4, 4, true);

            item7 = Make("Item7");
            item7.AddComponent<Item7>().particle7Prefab = particles[6];
            Body(item7, 0);
            Box(item7, 0.5f, 0.5f, true);

            killZone = Make("mobkillzone");
            // This lookup relies on Register having named layer 8 before BuildAssets ran.
            killZone.layer = LayerMask.NameToLayer("mobkillzone");
            killZone.AddComponent<mobkillzone>();
            Body(killZone, 0);
            Box(killZone, 6, 6, true);

            tower = Sprite("Tower");
            // The tower prefab fires the Bullet prefab. Stage8's BossController receives this
            // tower as towerPrefab.
            tower.AddComponent<FixedMonster>().bulletPrefab = bullet;

            items = new GameObject[8];
            // item1 to item8 are built as prefabs at the origin with no parent. Stage8's
            // BossController gets the array, and item2 as item2Prefab.
            for (int i = 0; i < 8; i++) items[i] = Pickup($"item{i + 1}", null, 0, 0);

            monsters = new[] { Monster("Slime", null, 0, 0), Monster("Fly", null, 0, 0) };
            monsters[0].AddComponent<SlimeMover>();
            monsters[1].AddComponent<FlyMover>();
        }

        static GameObject Pickup(string name, Transform parent, float x, float y)
        {
            // Every pickup is tagged item and has a 0.5 by 0.5 trigger box and no script.
            var g = Make(name, parent, x, y, tag: "item");
            Box(g, 0.5f, 0.5f, true);
            return g;
        }

        static GameObject Monster(string name, Transform parent, float x, float y, bool active = true)
        {
            // Monsters are tagged Monster, with a 1 by 1 trigger box and DestroyOnContact. The
            // caller adds the movement script.
            var g = Sprite(name, parent, x, y, active, "Monster");
            Box(g, 1, 1, true);
            g.AddComponent<DestroyOnContact>();
            return g;
        }

        static void MainScene()
        {
            // The managers sit at the scene root. GameManager's fields are filled below with the
            // objects it uses.
            var gm = Make("GameManager").AddComponent<GameManager>();
            var audio = Make("AudioManager").AddComponent<AudioManager>();
            audio.bgmClips = Clips(Bgm);
            audio.sfxClips = Clips(Sfx);
            var debug = Make("DebugManager");
            debug.AddComponent<DebugManager>();
            Label("debugText", debug.transform, active: false);

            var main = Make("mainscene");
            gm.mainscene = main;
            gm.mainCanvas = main.AddComponent<Canvas>();
            var background = Make("background", main.transform);
            gm.backgroundImage = background.AddComponent<Image>();
            background.AddComponent<RectTransform>();
            Button("startBtn", main.transform);
            Button("setBtn", main.transform);
            Button("quitBtn", main.transform);

            // Each popup starts inactive, so nothing under it is live until a script activates it.
            gm.savepopup = Make("savepopup", main.transform, active: false);
            Button("saveTitleBarExitBtn", gm.savepopup.transform);
            for (int i = 0; i < 4; i++)
            {
                // stageSlots and saveSlotText are indexed 0 to 3 but not created here. GameManager
                // must already give each array at least four entries.
                gm.stageSlots[i] = Button($"saveSlot{i + 1}", gm.savepopup.transform);
                gm.stageSlots[i].AddComponent<Image>();
                gm.saveSlotText[i] = Label($"saveSlotText{i + 1}", gm.stageSlots[i].transform).gameObject;
                Button($"saveSlot{i + 1}Btn", gm.savepopup.transform);
            }

            gm.deletepopup = Make("deletepopup", main.transform, active: false);
            gm.delpopuptext = Make("delpopuptext", gm.deletepopup.transform);
            gm.delpopuptext.AddComponent<Text>();
            Button("deletePupupDeleteBtn", gm.deletepopup.transform);
            Button("deletePopupCancelBtn", gm.deletepopup.transform);

            gm.startpopup = Make("startpopup", main.transform, active: false);
            gm.startname = Make("startname", gm.startpopup.transform).AddComponent<TMP_InputField>();
            // A default name is filled in, so the start popup can be confirmed without a type
            // command.
            gm.startname.text = "Iris";
            Button("startPopupStartBtn", gm.startpopup.transform);
            Button("startPopupCancelBtn", gm.startpopup.transform);

            gm.setpopup = Make("setpopup", main.transform, active: false);
            var set = gm.setpopup.transform;
            // These are the controls the host's set command drives: the dropdown by option index,
            // the toggle by true or false, and the sliders by number.
            gm.resolutionDropdown = Make("resolutionDropdown", set).AddComponent<TMP_Dropdown>();
            gm.fullscreenToggle = Make("fullscreenToggle", set).AddComponent<Toggle>();
            gm.volumeSlider = Make("volumeSlider", set).AddComponent<Slider>();
            gm.bgmVolumeSlider = Make("bgmVolumeSlider", set).AddComponent<Slider>();
            gm.SfxVolumeSlider = Make("SfxVolumeSlider", set).AddComponent<Slider>();
            Button("settingResetButton", set);
            Button("setTitleBarExitBtn", set);
        }

        static void LevelSelect()
        {
            var canvas = Make("levelselect");
            // One button and one soul label per stage, from st1Btn with TotalSoulText1 up to
            // st8Btn with TotalSoulText8.
            for (int i = 1; i <= 8; i++)
            {
                Button($"st{i}Btn", canvas.transform);
                Label($"TotalSoulText{i}", canvas.transform);
            }
            Label("myTotalSoulText", canvas.transform);
            Button("backBtn", canvas.transform);
        }

        static GameObject Ground(float from, float to)
        {
            // The ground is centred between its ends and is one unit tall at y -0.5, so its top is
            // at y 0. For example, Ground(-30, 170) is 200 wide and centred at x 70.
            var g = Make("Ground", null, (from + to) / 2, -0.5f, tag: "TileBlock");
            g.layer = LayerMask.NameToLayer("TileMapGround");
            Box(g, to - from, 1, false);
            return g;
        }

        static GameObject Player(float x)
        {
            // At y 0.5, the player's 1 by 1 box rests exactly on a ground top of 0.
            var p = Sprite("Player", null, x, 0.5f, tag: "Player");
            p.AddComponent<PlayerController>();
            Body(p, 1);
            p.AddComponent<Animator>();
            Box(p, 1, 1, false);
            Make("ShieldParticle", p.transform, active: false);
            return p;
        }

        static IngameController Ingame(GameObject player)
        {
            // Tagged IngameController. Its hearts, item slots and popups are children, so they
            // move and deactivate with it.
            var g = Make("IngameController", tag: "IngameController");
            var ingame = g.AddComponent<IngameController>();
            ingame.player = player;
            ingame.hearts = new GameObject[3];
            for (int i = 0; i < 3; i++) ingame.hearts[i] = Make($"heart{i + 1}", g.transform);
            ingame.itemImages = new Image[4];
            for (int i = 0; i < 4; i++)
            {
                ingame.itemImages[i] = Make($"itemSlot{i + 1}", g.transform).AddComponent<Image>();
                ingame.itemImages[i].enabled = false;
            }
            ingame.restartPopup = Make("restartPopup", g.transform, active: false);
            Button("restartBtn", ingame.restartPopup.transform);
            Button("restartExitBtn", ingame.restartPopup.transform);
            ingame.pauseMenu = Make("pauseMenu", g.transform, active: false);
            Button("PauseOffButton", ingame.pauseMenu.transform);
            Button("PauseExitButton", ingame.pauseMenu.transform);
            ingame.clearPopup = Make("clearPopup", g.transform, active: false);
            Button("clearRestartBtn", ingame.clearPopup.transform);
            Button("clearExitBtn", ingame.clearPopup.transform);
            ingame.particleSystemPrefabs = particles;
            ingame.rockPrefab = rock;
            ingame.icePrefab = ice;
            ingame.item7Prefab = item7;
            ingame.killZonePrefab = killZone;
            return ingame;
        }

        /// <summary>
        /// Stage1 to Stage7: one of each piece, and the extra pickups and skulls that the soul conditions
        /// count, apart along x (the README lists where).
        /// </summary>
        static void Stage()
        {
            Ground(-30, 170);
            Ingame(Player(0));
            // item1 to item8 stand in a row at x 10, 12, and so on up to 24.
            for (int i = 1; i <= 8; i++) Pickup($"item{i}", null, 8 + 2 * i, 0.5f);
            // Enough dashes, kill zones and skulls that every soul condition can be met in one run.
            for (int i = 0; i < 9; i++) Pickup("item5", null, 27 + 4 * i, 0.5f);
            Pickup("item2", null, 65, 0.5f);
            Pickup("item2", null, 73, 0.5f);
            // Skulls stand at x 30, 34, and so on up to 46. Even indices get debuff1 (skull1, 3,
            // 5) and odd ones get debuff2 (skull2, 4).
            for (int i = 0; i < 5; i++) Box(Make($"skull{i + 1}", null, 30 + 4 * i, 0.5f, tag: i % 2 == 0 ? "debuff1" : "debuff2"), 0.5f, 0.5f, true);

            var killzone = Make("killzone", null, -20, 0.5f, tag: "killzone");
            var spikes = killzone.AddComponent<PolygonCollider2D>();
            // A triangle in local coordinates: the base runs from x -1 to 1 at y -0.5 and the apex
            // is at y 1. With the object at y 0.5, it spans world y 0 to 1.5.
            spikes.points = new[] { new Vector2(-1, -0.5f), new Vector2(1, -0.5f), new Vector2(0, 1) };
            spikes.isTrigger = true;
            Make("GizmoDrawer", null, -25, 0).AddComponent<GizmoDrawer>();

            // An 8 by 6 trigger centred at (44, 2.5), spanning x 40 to 48 and y -0.5 to 5.5. The
            // Fish sits inside it.
            Box(Make("Liquid", null, 44, 2.5f, tag: "Liquid"), 8, 6, true);
            Sprite("Fish", null, 44, 2).AddComponent<Fish>().radius = 2;

            Monster("Slime", null, 55, 0.5f).AddComponent<SlimeMover>();
            Monster("Fly", null, 65, 2.5f).AddComponent<FlyMover>();
            var chaser = Monster("Fly2", null, 75, 3);
            chaser.AddComponent<FlyMover2>();
            // The chaser's detection area is a child trigger circle of radius 4 that carries
            // FlyChildTrigger.
            var range = Make("FlyRange", chaser.transform);
            range.AddComponent<CircleCollider2D>().radius = 4;
            range.GetComponent<CircleCollider2D>().isTrigger = true;
            range.AddComponent<FlyChildTrigger>();

            Sprite("Tower", null, 90, 0.5f).AddComponent<FixedMonster>().bulletPrefab = bullet;
            Sprite("Tower2", null, 100, 0.5f).AddComponent<FixedMonster2>().bulletPrefab = bullet2;
            var spawner = Sprite("RockSpawner", null, 110, 0.5f).AddComponent<RockSpawner>();
            spawner.rockPrefab = rock;
            spawner.fireRate = 2;
            spawner.launchForce = 2;

            var platform = Make("MovingPlatform", null, 120, 2);
            // The moving platform and the fade block are on the ground layer and have solid boxes,
            // like the Ground.
            platform.layer = LayerMask.NameToLayer("TileMapGround");
            Box(platform, 2, 0.5f, false);
            platform.AddComponent<BlockMover>();
            var fade = Sprite("FadeBlock", null, 130, 2);
            fade.layer = LayerMask.NameToLayer("TileMapGround");
            Box(fade, 2, 0.5f, false);
            fade.AddComponent<FadeBlock>();
            // FadeBlockTop is a thin trigger 0.4 above the block's centre, a little narrower than
            // the block, with FadeBlockChild on it.
            var top = Make("FadeBlockTop", fade.transform, 0, 0.4f);
            Box(top, 1.8f, 0.3f, true);
            top.AddComponent<FadeBlockChild>();

            var wall = Make("Wall", null, 140, 1, tag: "TileBlock");
            wall.layer = LayerMask.NameToLayer("TileMapGround");
            // The Wall is a solid 1 by 2 box at x 140, reaching from y 0 to 2. Finish is a trigger
            // of the same size at x 160.
            Box(wall, 1, 2, false);
            Box(Make("Finish", null, 160, 1, tag: "Finish"), 1, 2, true);
        }

        /// <summary>The boss stage: the fight starts at BossPoint; every BossController field is wired.</summary>
        static void Stage8()
        {
            // Stage8's ground spans x -30 to 70. The player starts at -10, and BossPoint is 4
            // units to the right.
            Ground(-30, 70);
            Ingame(Player(-10));
            var boss = Make("BossController").AddComponent<BossController>();
            boss.BossPoint = Sprite("BossPoint", null, -6, 1, tag: "BossPoint");
            Box(boss.BossPoint, 1, 2, true);
            // The Boss starts inactive, as do the handroads, the hands, the special monsters and
            // the blackout panel.
            boss.Boss = Sprite("Boss", null, 4.5f, 6, active: false);
            // The timer and the blackout panel are children of the BossController object. The
            // timer starts at 03:00.
            boss.BossTimer = Label("BossTimer", boss.transform, "03:00");
            boss.handroad1 = Make("handroad1", null, 0, 0.5f, false, "Monster");
            boss.handroad2 = Make("handroad2", null, 9.5f, 0.5f, false, "Monster");
            boss.handroad3 = Make("handroad3", null, 4.5f, 5, false, "Monster");
            var hands = new GameObject[4];
            for (int i = 0; i < 4; i++)
            {
                // The four hands start inactive at (0, 12), each with a 1 by 1 trigger box.
                hands[i] = Make($"hand{i + 1}", null, 0, 12, false, "Monster");
                Box(hands[i], 1, 1, true);
            }
            boss.hand1 = hands[0]; boss.hand2 = hands[1]; boss.hand3 = hands[2]; boss.hand4 = hands[3];
            boss.blackoutPanel = Make("blackoutPanel", boss.transform, active: false).AddComponent<Image>();
            boss.blackoutPanel.color = Color.black;
            // items and monsters are the prefab arrays, not scene objects. item2Prefab is the same
            // item2 prefab as items[1].
            boss.items = items;
            boss.monsters = monsters;
            boss.specialMonsters = new[] { Monster("specialMonster1", null, 2, 4, false), Monster("specialMonster2", null, 8, 4, false) };
            foreach (var m in boss.specialMonsters) m.AddComponent<FlyMover>();
            boss.item2Prefab = items[1];
            boss.towerPrefab = tower;
            var credits = Make("creditsText", boss.transform);
            boss.creditsText = credits.AddComponent<RectTransform>();
            credits.AddComponent<TextMeshProUGUI>().text = "Credits";
        }

        /// <summary>TextMesh Pro's dropdown sample, its serialized fields set as in the inspector.</summary>
        static void DropdownSampleScene()
        {
            // DropdownSample's fields are non-public, so they are set by reflection. If a field
            // name is missing from the class, GetField returns null and SetValue throws.
            var sample = Make("DropdownSample").AddComponent<DropdownSample>();
            var options = new List<string> { "Option A", "Option B", "Option C" };
            var plain = Make("Dropdown").AddComponent<TMP_Dropdown>();
            plain.AddOptions(options);
            var withPlaceholder = Make("DropdownWithPlaceholder").AddComponent<TMP_Dropdown>();
            withPlaceholder.AddOptions(options);
            // A value of -1 leaves this dropdown with no option selected, which Describe shows as
            // a bare -1.
            withPlaceholder.value = -1;
            var fields = new Dictionary<string, object> { ["text"] = Label("Text", null), ["dropdownWithoutPlaceholder"] = plain, ["dropdownWithPlaceholder"] = withPlaceholder };
            foreach (var f in fields)
                typeof(DropdownSample).GetField(f.Key, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(sample, f.Value);
            Make("Button").AddComponent<Button>().onClick.AddListener(sample.OnButtonClick);
        }
    }
}
