using System.IO;
using UnityEngine;

// The engine's state is static, so the tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the host on a level, with its own preferences file and no printing.
/// </summary>
public static class Game
{
    public static void Open(string level)
    {
        string prefs = Path.Combine(Path.GetTempPath(), "scout-tests-prefs.txt");
        File.Delete(prefs);
        System.Environment.SetEnvironmentVariable("PLAYERPREFS_PATH", prefs);
        PlayerPrefs.Forget();
        Host.output = TextWriter.Null;
        Host.Open(level);
    }

    // The level after its boot sequence, with the player's movement free.
    public static Mechanics Live()
    {
        Open("Level");
        Run("wait 16");
        return Find<Mechanics>();
    }

    public static void Place(Vector3 position, float yaw)
    {
        Mechanics player = Find<Mechanics>();
        player.transform.position = position;
        player.transform.eulerAngles = new Vector3(0, yaw, 0);
    }

    public static void Run(params string[] lines)
    {
        foreach (string line in lines)
        {
            Host.Run(line);
        }
    }

    public static T Find<T>() where T : Object => Object.FindObjectOfType<T>();

    public static string Hud => Find<TMPro.TextMeshProUGUI>().text;
}
