// Stand-in for the Unity player: builds the game's two scenes, runs frames, turns typed commands into touches, clicks and keys, and prints the screen as text.
using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.StandIn;

public static class Program
{
    public const string FIRST_SCENE = "Start";
    public const string LOAD_SCENE = "LoadScene";
    /// Game time run at the start (up to the map) and after a click (a button's click animation).
    const float START_SECONDS = 0.5f, CLICK_SECONDS = 0.2f;

    /// The two scenes of the build: the first holds a GameDataManager and the Factory, LoadScene the GameMain prefab.
    public static void RegisterScenes()
    {
        Host.RegisterScene(FIRST_SCENE, () =>
        {
            new GameObject("GameDataManager").AddComponent<GameDataManager>();
            UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Factory"));
        });
        Host.RegisterScene(LOAD_SCENE, () => UnityEngine.Object.Instantiate(Resources.Load<GameObject>("GameMain")));
    }

    static int Main(string[] args)
    {
        int data = Array.IndexOf(args, "--data");
        if (data >= 0 && data + 1 < args.Length) Application.persistentDataPath = Path.GetFullPath(args[data + 1]);
        RegisterScenes();
        Host.LoadScene(FIRST_SCENE);
        Host.Run(START_SECONDS);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            var words = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) continue;
            try
            {
                if (!Run(words)) break;
            }
            catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException)
            {
                Console.WriteLine("bad command: " + line);
            }
        }
        PlayerPrefs.Save();
        return 0;
    }

    static float Number(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

    /// Runs one command (its words); false on quit.
    public static bool Run(string[] words)
    {
        switch (words[0])
        {
            case "wait":
                Host.Run(Number(words[1]));
                break;
            case "touch":
                Host.Tap(new Vector2(Number(words[1]), Number(words[2])));
                break;
            case "down":
                Host.TouchDown(new Vector2(Number(words[1]), Number(words[2])));
                Host.Step();
                break;
            case "move":
                Host.TouchMove(new Vector2(Number(words[1]), Number(words[2])));
                Host.Step();
                break;
            case "up":
                Host.TouchUp();
                Host.Step();
                break;
            case "click":
                if (Host.Click(words[1])) Host.Run(CLICK_SECONDS);
                else Console.WriteLine("no active button " + words[1]);
                break;
            case "key":
                Host.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), words[1], true));
                break;
            case "dump":
                Console.Write(Host.Dump(words.Length > 1 ? words[1] : null));
                break;
            case "quit":
                return false;
            default:
                Console.WriteLine("commands: wait S | touch X Y | down X Y | move X Y | up | click NAME | key NAME | dump [NAME] | quit");
                break;
        }
        return true;
    }
}
