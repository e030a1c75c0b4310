/*
 * Runs the game scripts from standard input. Main loads the menu, then reads one command per line
 * until input ends or Engine.quit is set. Each command sets keys, mouse axes or wheel, or calls a
 * menu action, then steps the engine through Frames. After each step, Frames reports a level load
 * and prints the HUD text whenever it differs from shownText, the last text printed. Status builds
 * a one-line snapshot from scene objects without stepping a frame.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

/// <summary>
/// The start: does the engine's part for the scripts. Reads one command a line, steps frames of
/// 1/60 s of game time, and prints the HUD text each time it changes.
/// </summary>
public static class Host
{
    /// <summary>
    /// Every line the host prints goes through this writer, so replacing it redirects all output.
    /// </summary>
    public static TextWriter output = Console.Out;
    /// <summary>
    /// Set to null on each level load, so the new level's first HUD text prints even if it equals
    /// the old level's last text.
    /// </summary>
    static string shownText;

    public static void Main()
    {
        Open("Menu");
        string line;
        // Quit is checked before each read, so lines after a quit are never read.
        while (!Engine.quit && (line = Console.ReadLine()) != null)
        {
            // Enum.Parse throws ArgumentException for an unknown key name, and float.Parse throws
            // FormatException for a bad number. Only these two are caught; any other exception
            // from a script ends Main.
            try
            {
                Run(line);
            }
            catch (Exception e) when (e is FormatException || e is ArgumentException)
            {
                output.WriteLine("not a command: " + line);
            }
        }
    }

    // Loads a level by name, as the engine does at its start.
    public static void Open(string level)
    {
        // Builders are registered again and quit is cleared on every call, so a level can be
        // opened again after the game has quit.
        Engine.levels["Menu"] = Scenes.Menu;
        Engine.levels["Level"] = Scenes.Level;
        Engine.quit = false;
        // LoadLevel only queues the name, and the single frame stepped next performs the load.
        Application.LoadLevel(level);
        Frames(1);
    }

    public static void Run(string line)
    {
        // Empty entries are dropped, so repeated spaces do not change the word count. An empty
        // line gives command "" and reaches the last else.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        string command = words.Length > 0 ? words[0] : "";
        if (command == "wait" && words.Length == 2)
        {
            Frames(Seconds(words[1]));
        }
        else if ((command == "hold" && words.Length > 2) || (command == "press" && words.Length == 2))
        {
            // For hold, every word between the command and the last word is a key, and the last
            // word is the duration. "hold W A 0.5" holds W and A for 30 frames. Key names must
            // match KeyCode members exactly, case included.
            KeyCode[] keys = words.Skip(1).Take(command == "hold" ? words.Length - 2 : 1).Select(Enum.Parse<KeyCode>).ToArray();
            foreach (KeyCode key in keys)
            {
                // Hold marks a key as gone down only if it was not already held, so GetKeyDown is
                // true in the first stepped frame only.
                Input.Hold(key);
            }
            // A hold shorter than 1/120 s rounds to zero frames, so no frame sees the key held.
            Frames(command == "hold" ? Seconds(words[^1]) : 1);
            foreach (KeyCode key in keys)
            {
                Input.Release(key);
            }
        }
        else if (command == "scroll" && words.Length == 2)
        {
            // The wheel and mouse values last one frame, because Input.EndFrame zeroes them after
            // the step.
            Input.mouseScrollDelta = new Vector2(0, Number(words[1]));
            Frames(1);
        }
        else if (command == "turn" && words.Length == 3)
        {
            Input.mouseMovement = new Vector2(Number(words[1]), Number(words[2]));
            Frames(1);
        }
        else if (command == "click" && words.Length == 2 && UnityEngine.Object.FindObjectOfType<UIManager>() is UIManager menu)
        {
            if (words[1] == "Start")
            {
                menu.LoadLevel("Level");
            }
            else if (words[1] == "Controls")
            {
                menu.ViewedControls();
            }
            else
            {
                menu.Quit();
            }
            // Printed before the frame is stepped, so it shows only what the call itself changed.
            output.WriteLine("controls panel shows: " + (menu.mustViewControls.activeSelf ? "yes" : "no"));
            Frames(1);
        }
        else if (command == "status")
        {
            output.WriteLine(Status());
        }
        else
        {
            output.WriteLine("not a command: " + line);
        }
    }

    public static void Frames(int count)
    {
        // A step that loads a level resets levelFrame, so timeSinceLevelLoad is 0 only on the
        // frame in which the load ran.
        for (int i = 0; i < count && !Engine.quit; i++)
        {
            Engine.Step();
            if (Time.timeSinceLevelLoad == 0)
            {
                output.WriteLine("level loaded: " + Application.loadedLevelName);
                shownText = null;
            }
            TMPro.TextMeshProUGUI hud = UnityEngine.Object.FindObjectOfType<TMPro.TextMeshProUGUI>();
            if (hud && hud.text != shownText)
            {
                shownText = hud.text;
                // Uses invariant culture and two decimals; at 90 frames after a load this prints
                // "[1.50 s] …". Continuation lines are indented four spaces so they stay under the
                // timestamp.
                output.WriteLine("[" + Time.timeSinceLevelLoad.ToString("0.00", CultureInfo.InvariantCulture) + " s] " + hud.text.Replace("\n", "\n    "));
            }
        }
        // Also printed when quit was set before any frame ran, because the loop body is then
        // skipped.
        if (Engine.quit)
        {
            output.WriteLine("quit");
        }
    }

    static string Status()
    {
        Mechanics player = UnityEngine.Object.FindObjectOfType<Mechanics>();
        EnemyAI creature = UnityEngine.Object.FindObjectOfType<EnemyAI>();
        // Outside the level, with no player or creature, only the level name is reported.
        if (!player || !creature)
        {
            return "status: in " + Application.loadedLevelName;
        }
        TextMenuManager hud = UnityEngine.Object.FindObjectOfType<TextMenuManager>();
        AudioSource footsteps = UnityEngine.Object.FindObjectOfType<AudioMovementLinkage>().audioSource;
        AudioSource hum = UnityEngine.Object.FindObjectOfType<AudioRandomizer>().GetComponent<AudioSource>();
        string packages = string.Join(" ", UnityEngine.Object.FindObjectsOfType<AnimationTriger>().Where(a => a.objectName == "Package").Select(a => a.transform.position));
        // Counts "Dot Mesh" renderers grouped by material name, such as "Dot: 1 Red Glow: 2". The
        // result is "none" when there are none.
        string dots = string.Join(" ", UnityEngine.Object.FindObjectsOfType<Renderer>().Where(r => r.gameObject.name == "Dot Mesh").GroupBy(r => r.material.name).Select(g => g.Key + ": " + g.Count()));
        return string.Format(CultureInfo.InvariantCulture,
            "player {0} facing {1:0} | creature {2} | carrying {3} | recovered {4} | packages {5} | exit {6} | dots {7} | footsteps volume {8:0.00} pitch {9:0.00} | hum volume {10:0.00} pitch {11:0.00} | summoning cutoff {12:0} | hunt cutoff {13:0} | volume weight {14:0.00}",
            player.transform.position, player.transform.eulerAngles.y, creature.transform.position, player.hasPackage ? "yes" : "no", hud.packagesRecovered,
            packages, UnityEngine.Object.FindObjectOfType<ExitDoor>().transform.position, dots == "" ? "none" : dots, footsteps.volume, footsteps.pitch, hum.volume, hum.pitch,
            creature.summoningAudio.GetComponent<AudioLowPassFilter>().cutoffFrequency, creature.huntAudio.GetComponent<AudioLowPassFilter>().cutoffFrequency,
            UnityEngine.Object.FindObjectOfType<VolumeBlend>().targetVolume.weight);
    }

    /// <summary>
    /// Rounds seconds to whole frames: 0.5 gives 30 and 0.01 gives 1 (0.6 rounded).
    /// </summary>
    static int Seconds(string text) => (int)MathF.Round(Number(text) * 60);

    /// <summary>
    /// Invariant culture makes "0.5" parse the same in every locale.
    /// </summary>
    static float Number(string text) => float.Parse(text, CultureInfo.InvariantCulture);
}
