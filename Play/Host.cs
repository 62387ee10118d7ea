/*
 * Drives the game from text commands. The constructor clears the engine, hooks quitting and
 * registers the scenes. Start loads the first scene, and Run parses one line and acts on it. Every
 * command that changes the world then runs frames, so scripts react before the next command is
 * read. Objects are looked up by name: the acting commands use GameObject.Find and show uses
 * Engine.Named. Describe turns what one object shows or plays into a single line.
 */
using System;
using System.Globalization;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Play
{
    /// <summary>
    /// Does the host's part: registers the scenes, runs frames, and turns typed commands into the
    /// clicks and keys a player gives (one command a line, as the README lists them).
    /// </summary>
    public sealed class Host
    {
        /// <summary>
        /// Set by the quit command or by Application.quitting. Once it is true, Frames stops early
        /// and Program's read loop ends.
        /// </summary>
        public bool Ended { get; private set; }

        public Host()
        {
            // Reset must come first because it clears Application's events and the scene builders.
            // A handler subscribed or a scene registered before it would be wiped.
            Engine.Reset();
            Application.quitting += () => Ended = true;
            Scenes.Register();
        }

        public void Start(string scene)
        {
            // LoadScene only queues the load. The scene is built and awoken inside the next frame,
            // so this one frame makes its objects exist before the first command runs.
            SceneManager.LoadScene(scene);
            Frames(1);
        }

        public void Frames(int count)
        {
            for (int i = 0; i < count && !Ended; i++) Engine.RunFrame();
        }

        /// <summary>
        /// A frame is 1/60 s, so seconds become a rounded frame count. For example, 0.5 gives 30
        /// frames, while 0.004 gives 0.24, which rounds to no frame at all.
        /// </summary>
        public void Wait(float seconds) => Frames((int)Math.Round(seconds * 60));

        public void Run(string line)
        {
            // The line splits into at most three parts: the command, one name, and the rest of the
            // line left unsplit. So "type startname two words" types "two words".
            var words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || words[0].StartsWith("#")) return;
            string arg = words.Length > 1 ? words[1] : null;
            string rest = words.Length > 2 ? words[2] : "";
            switch (words[0])
            {
                case "click": Act<Button>(arg, b => b.onClick.Invoke()); break;
                case "type": Act<TMP_InputField>(arg, f => f.text = rest); break;
                case "set": Set(arg, rest); break;
                // A press holds the key for exactly one frame, so GetKeyDown and GetKey both see
                // it in that frame. Hold leaves the key held until a release command.
                case "press": Key(arg, k => { Input.SetKey(k, true); Frames(1); Input.SetKey(k, false); }); break;
                case "hold": Key(arg, k => { Input.SetKey(k, true); Frames(1); }); break;
                case "release": Key(arg, k => { Input.SetKey(k, false); Frames(1); }); break;
                case "wait" when Number(arg, out float s): Wait(s); break;
                case "move": Move(arg, rest); break;
                case "show": Show(arg); break;
                case "gizmos": Engine.DrawGizmos(); break;
                case "quit": Ended = true; break;
                default: Console.WriteLine($"Unknown command: {line.Trim()}"); break;
            }
        }

        static bool Number(string text, out float value) => float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value);

        void Act<T>(string name, Action<T> act) where T : Component
        {
            // If the name, the object or the component is missing, a message is printed and no
            // frame runs. Otherwise one frame follows the action.
            var target = name == null ? null : GameObject.Find(name)?.GetComponent<T>();
            if (target == null) { Console.WriteLine($"No active {typeof(T).Name} named {name}"); return; }
            act(target);
            Frames(1);
        }

        void Set(string name, string value)
        {
            var g = name == null ? null : GameObject.Find(name);
            var slider = g?.GetComponent<Slider>();
            var toggle = g?.GetComponent<Toggle>();
            var dropdown = g?.GetComponent<TMP_Dropdown>();
            // The first component whose value parses wins, checked in this order: slider (a
            // number), toggle (true or false), dropdown (an option index). For example, "set
            // fullscreenToggle true" sets the toggle's isOn.
            if (slider != null && Number(value, out float f)) slider.value = f;
            else if (toggle != null && bool.TryParse(value, out bool on)) toggle.isOn = on;
            else if (dropdown != null && int.TryParse(value, out int index)) dropdown.value = index;
            else { Console.WriteLine($"Cannot set {name} to {value}"); return; }
            Frames(1);
        }

        void Key(string name, Action<KeyCode> act)
        {
            if (Enum.TryParse(name, out KeyCode key) && key != KeyCode.None) act(key);
            else Console.WriteLine($"Unknown key: {name}");
        }

        void Move(string name, string point)
        {
            var g = name == null ? null : GameObject.Find(name);
            var xy = point.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (g == null || xy.Length != 2 || !Number(xy[0], out float x) || !Number(xy[1], out float y))
            {
                Console.WriteLine($"Cannot move {name} to {point}");
                return;
            }
            g.transform.position = new Vector3(x, y, g.transform.position.z);
            // At timeScale 1, two frames add 0.033 s, more than one 0.02 s fixed step. So at least
            // one FixedUpdate and physics step follows the move.
            Frames(2); // two frames always hold a fixed step, where physics sees the object's new place
        }

        /// <summary>What a player would see or hear of an object.</summary>
        public static string Describe(GameObject g)
        {
            var parts = new System.Collections.Generic.List<string> { $"{g.name}: {(g.activeInHierarchy ? "active" : "inactive")} at {g.transform.position}" };
            if (g.GetComponent<Text>() is Text t) parts.Add($"text \"{t.text}\"");
            if (g.GetComponent<TextMeshProUGUI>() is TextMeshProUGUI tmp) parts.Add($"text \"{tmp.text}\"");
            if (g.GetComponent<TMP_InputField>() is TMP_InputField input) parts.Add($"text \"{input.text}\"");
            if (g.GetComponent<Image>() is Image image) parts.Add($"colour {image.color}{(image.enabled ? "" : " (hidden)")}");
            if (g.GetComponent<SpriteRenderer>() is SpriteRenderer sprite)
                parts.Add($"colour {sprite.color} outline {sprite.material.GetColor("_Color")}{(sprite.flipX ? " flipX" : "")} rotation {g.transform.rotation}");
            if (g.GetComponent<Slider>() is Slider slider) parts.Add($"value {slider.value.ToString(CultureInfo.InvariantCulture)}");
            if (g.GetComponent<Toggle>() is Toggle toggle) parts.Add($"on {toggle.isOn}");
            if (g.GetComponent<TMP_Dropdown>() is TMP_Dropdown d) parts.Add($"value {d.value}{(d.value >= 0 ? $" \"{d.options[d.value].text}\"" : "")}");
            // Only playing sources are listed. For each one, a one-shot clip is named in place of
            // the source's own clip.
            foreach (var s in g.GetComponents<AudioSource>().Where(s => s.isPlaying))
                parts.Add($"plays {(s.oneShot != null ? s.oneShot.name + " once" : s.clip.name + (s.loop ? " in a loop" : ""))} at volume {s.volume.ToString(CultureInfo.InvariantCulture)}");
            return string.Join("; ", parts);
        }

        void Show(string name)
        {
            // The acting commands use GameObject.Find, but Engine.Named also finds inactive
            // objects of loaded scenes. When there are several matches it prefers an active one.
            var g = name == null ? null : Engine.Named(name);
            Console.WriteLine(g == null ? $"Nothing named {name}" : Describe(g));
        }
    }
}
