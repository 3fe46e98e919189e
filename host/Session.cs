// The engine's part: one run of the program. It starts the player loop on a scene, turns the
// typed commands into input over frames, and prints what the engine would show or log.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using TalreLin.LegacyGUIElements;
using UnityEngine;
using UnityEngine.SceneManagement;
using GUITexture = TalreLin.LegacyGUIElements.GUITexture;

namespace Host
{
    /// <summary>
    /// One run. The constructor installs the scenes and subscribes to five engine events, Start
    /// loads the first scene, and Run is called once per line. Dispose takes off the same five
    /// handlers.
    /// </summary>
    public class Session : IDisposable
    {
        readonly TextWriter output;
        readonly TextWriter errors;

        public Session(TextWriter output, TextWriter errors)
        {
            this.output = output;
            this.errors = errors;
            // Install runs before any subscription and before Start loads a scene.
            Scenes.Install();
            SceneManager.sceneLoaded += OnSceneLoaded;
            AudioSource.Played += OnPlayed;
            Application.UrlOpened += OnUrl;
            Application.Quitting += OnQuit;
            Debug.Logged += OnLogged;
        }

        /// <summary>
        /// Set only by OnQuit. Frames, Command and Run all check it, so frames stop and Run returns
        /// false once the game quits.
        /// </summary>
        public bool Quit { get; private set; }

        void OnSceneLoaded(Scene scene, LoadSceneMode mode) { output.WriteLine("scene: " + scene.name); }
        /// <summary>
        /// The loop flag picks the label: AudioManager.PlayMusic sets loop on its source, while
        /// PlayClip2D's sources keep the default.
        /// </summary>
        void OnPlayed(AudioSource source) { output.WriteLine((source.loop ? "music: " : "sound: ") + source.clip.resourcePathOrName()); }
        void OnUrl(string url) { output.WriteLine("url: " + url); }
        void OnQuit() { output.WriteLine("quit"); Quit = true; }
        /// <summary>
        /// Messages that are not errors are dropped.
        /// </summary>
        void OnLogged(string message, bool error) { if (error) { errors.WriteLine("error: " + message); } }

        public void Dispose()
        {
            SceneManager.sceneLoaded -= OnSceneLoaded;
            AudioSource.Played -= OnPlayed;
            Application.UrlOpened -= OnUrl;
            Application.Quitting -= OnQuit;
            Debug.Logged -= OnLogged;
            // Reset runs after the handlers are removed.
            PlayerLoop.Reset();
        }

        public void Start(string scene)
        {
            PlayerLoop.LoadNow(scene);
            // Two frames pass after the load before the first command.
            Frames(2);
        }

        public void Frames(int count)
        {
            for (int i = 0; i < count && !Quit; i++) { PlayerLoop.Frame(); }
        }

        /// <summary>
        /// Turns a top-down y into the engine's bottom-up y. With Screen.height 768, y 100 becomes
        /// 668.
        /// </summary>
        static float Up(float y) => Screen.height - y;

        public void Click(float x, float y)
        {
            // Pressed for one frame, then released, then three frames pass before the next
            // command.
            Input.SetPointer(x, Up(y), true);
            Frames(1);
            Input.SetPointer(x, Up(y), false);
            Frames(3);
        }

        public void Drag(float x1, float y1, float x2, float y2)
        {
            Input.SetPointer(x1, Up(y1), true);
            Frames(1);
            for (int i = 1; i <= 10; i++)
            {
                // Ten equal steps. Dragging from (100, 100) to (200, 300), step 5 is at (150, 200)
                // before the flip.
                Input.SetPointer(x1 + (x2 - x1) * i / 10, Up(y1 + (y2 - y1) * i / 10), true);
                Frames(1);
            }
            Input.SetPointer(x2, Up(y2), false);
            Frames(3);
        }

        public void Hold(float x, float y, float seconds)
        {
            Input.SetPointer(x, Up(y), true);
            // Counts 60 frames per second, so 0.5 seconds is 30 frames.
            Frames((int)Math.Round(seconds * 60));
            Input.SetPointer(x, Up(y), false);
            Frames(3);
        }

        public void Key(KeyCode key)
        {
            Input.PressKey(key);
            Frames(3);
        }

        public void Wait(float seconds) { Frames((int)Math.Round(seconds * 60)); }

        /// <summary>The scene, what the last frame drew, and the enabled legacy GUI elements and visible text meshes.</summary>
        public string Show()
        {
            var text = new StringBuilder();
            text.AppendLine("scene " + SceneManager.GetActiveScene().name);
            foreach (var drawing in GUI.Drawn) { text.AppendLine("  " + drawing); }
            foreach (var gt in UnityEngine.Object.FindObjectsOfType<GUITexture>().Where(t => t.enabled))
            {
                var r = gt.GetScreenRect();
                // Up(r.yMax) turns the rect's top back into a top-down y, so printed positions use
                // the same coordinates that click takes.
                text.AppendLine($"  guitexture {gt.name} {(gt.texture != null ? gt.texture.resourcePathOrName() : "(none)")} at {r.x:F0} {Up(r.yMax):F0} {r.width:F0}x{r.height:F0}");
            }
            foreach (var gt in UnityEngine.Object.FindObjectsOfType<GUIText>().Where(t => t.enabled && !string.IsNullOrEmpty(t.text)))
            {
                text.AppendLine($"  guitext {gt.name} \"{gt.text}\"");
            }
            // A mesh with no Renderer gives null, which is not false, so it is listed.
            foreach (var mesh in UnityEngine.Object.FindObjectsOfType<TextMesh>().Where(m => m.GetComponent<Renderer>()?.enabled != false))
            {
                text.AppendLine($"  textmesh {mesh.name} \"{mesh.text}\"");
            }
            return text.ToString();
        }

        /// <summary>
        /// Runs a modal command of the game by its class name, as the outside modal system would,
        /// letting frames pass until it completes.
        /// </summary>
        public void Command(string name)
        {
            // Takes the first class in the game's assembly with exactly this name that derives
            // from CommandScriptableObject.
            var type = typeof(TalreLin.Algebra.App.AppInstaller).Assembly.GetTypes()
                .FirstOrDefault(t => t.Name == name && typeof(TalreLin.Commands.CommandScriptableObject).IsAssignableFrom(t));
            if (type == null)
            {
                output.WriteLine("unknown command: " + name);
                return;
            }
            var command = (TalreLin.Commands.CommandScriptableObject)ScriptableObject.CreateInstance(type);
            var task = command.Execute();
            // At most 600 frames. "command done" is printed whether the task completed or the cap
            // was reached.
            for (int i = 0; i < 600 && !task.IsCompleted && !Quit; i++) { Frames(1); }
            output.WriteLine("command done: " + name);
            Frames(3);
        }

        /// <summary>
        /// Invariant culture, so "0.5" parses the same on any locale.
        /// </summary>
        static float Number(string s) => float.Parse(s, CultureInfo.InvariantCulture);

        /// <summary>Runs one typed command; false when the run is over.</summary>
        public bool Run(string line)
        {
            // A null separator array splits on whitespace.
            var words = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            // Blank lines and lines starting with # are skipped and keep the run going.
            if (words.Length == 0 || words[0].StartsWith("#")) { return true; }
            switch (words[0])
            {
                // Missing words throw IndexOutOfRangeException, and a word that is not a number
                // throws FormatException from Number.
                case "click": Click(Number(words[1]), Number(words[2])); break;
                case "drag": Drag(Number(words[1]), Number(words[2]), Number(words[3]), Number(words[4])); break;
                case "hold": Hold(Number(words[1]), Number(words[2]), Number(words[3])); break;
                // Key names are matched without regard to case.
                case "key": Key(Enum.Parse<KeyCode>(words[1], true)); break;
                case "wait": Wait(Number(words[1])); break;
                case "show": output.Write(Show()); break;
                case "command": Command(words[1]); break;
                case "quit":
                    PlayerLoop.Quit();
                    return false;
                default:
                    output.WriteLine("unknown command: " + words[0]);
                    break;
            }
            // False when a command made the game quit.
            return !Quit;
        }
    }

    static class AssetNames
    {
        /// <summary>
        /// Prefers the resource path and falls back to the name. A null asset prints as "(none)".
        /// </summary>
        public static string resourcePathOrName(this UnityEngine.Object asset) =>
            asset == null ? "(none)" : asset.ResourcePath ?? asset.name;
    }
}
