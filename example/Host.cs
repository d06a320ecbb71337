// The start: a console host doing the engine's part. It loads "main", reads one command a line,
// delivers the gamepads' presses and runs the frames through the engine stand-in.
using System;
using System.Globalization;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Takes the place of Unity's player loop for the console: Main reads commands, Run maps each one
/// to game calls, and time only passes on "wait", which runs whole frames through Engine.
/// </summary>
public static class Host
{
    /// <summary>
    /// Printed for an unknown or empty command and for any command whose arguments fail to parse.
    /// </summary>
    const string Commands = "Commands: join, start, force NAME, p1 BUTTON, p2 BUTTON (West, East, North, South), "
        + "wait SECONDS, look, newgame, dropdown A B (-1: placeholder)";

    public static void Main()
    {
        Start();
        string line;
        // Console.ReadLine gives null at end of input, so the loop and the program end there.
        while ((line = Console.ReadLine()) != null)
        {
            try
            {
                Run(line);
            }
            catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException)
            {
                Console.WriteLine(Commands);
            }
        }
    }

    public static void Start()
    {
        // Reset must come first, so that objects and routines from an earlier run do not survive
        // into the new "main" scene.
        Engine.Reset();
        Scenes.Register();
        SceneManager.LoadScene("main");
    }

    public static void Run(string line)
    {
        // A blank line gives no words, so FirstOrDefault yields null and the default branch prints
        // the command list.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        switch (words.FirstOrDefault())
        {
            case "join":
                // AddComponent outside a scene build runs Awake at once, so the new Player is set
                // up before the next command is read.
                new GameObject("Player").AddComponent<Player>();
                break;
            case "start":
                GameManager.Instance.StartRandomMinigame();
                break;
            case "force":
                GameManager.Instance.overrideGame = true;
                GameManager.Instance.overridenMiniGame = words[1];
                break;
            case "p1":
            case "p2":
                // "p1" is index 0 and "p2" is index 1; the name is matched ignoring case, so "p2
                // south" presses Buttons.South.
                Press(words[0] == "p1" ? 0 : 1, Enum.Parse<Buttons>(words[1], true));
                break;
            case "wait":
                // The invariant culture makes "0.5" parse the same on every locale; Engine.Run
                // rounds seconds * 60, so "wait 0.5" runs 30 frames.
                Engine.Run(float.Parse(words[1], CultureInfo.InvariantCulture));
                break;
            case "look":
                Look();
                break;
            case "newgame":
                // Null whenever no active object holds an EndingManager, which is the case until a
                // PlayerN_Won scene has been built.
                EndingManager ending = UnityEngine.Object.FindObjectOfType<EndingManager>();
                if (ending == null)
                {
                    Console.WriteLine("New Game is on the ending screen.");
                    break;
                }
                ending.OnStartNewGame();
                break;
            case "dropdown":
                Dropdown(int.Parse(words[1]), int.Parse(words[2]));
                break;
            default:
                Console.WriteLine(Commands);
                break;
        }
    }

    static void Press(int index, Buttons button)
    {
        // Engine.Find only sees active objects, so a player whose object is inactive counts as not
        // joined.
        PlayerInput player = Engine.Find<PlayerInput>().FirstOrDefault(p => p.playerIndex == index);
        if (player == null)
        {
            Console.WriteLine("Player " + (index + 1) + " has not joined.");
            return;
        }
        player.Press(button.ToString());
    }

    static void Look()
    {
        Console.WriteLine("scenes: " + string.Join(", ", SceneManager.Loaded));
        // Components appear in the order their objects were made, and only enabled ones under no
        // disabled Canvas are listed.
        foreach (Behaviour c in Engine.Find<Behaviour>().Where(c => c.enabled && Shown(c.transform)))
        {
            switch (c)
            {
                case TextMeshProUGUI text:
                    // Newlines become " / " so that each component stays on one output line.
                    Console.WriteLine($"text {c.name}: {text.text.Replace("\n", " / ")}");
                    break;
                case Slider bar:
                    Console.WriteLine($"bar {c.name}: {bar.value}");
                    break;
                case Image:
                    Console.WriteLine($"image {c.name}");
                    break;
                case GuitarHeroFallingObject:
                case GuitarHeroTriggerZone:
                    Console.WriteLine($"{(c is GuitarHeroTriggerZone ? "zone" : "note")} {c.name} at {c.transform.position}");
                    break;
            }
        }
    }

    /// <summary>
    /// Walks up to the root, hiding the component if any ancestor, or the object itself, holds a
    /// disabled Canvas; objects without a Canvas do not hide anything.
    /// </summary>
    static bool Shown(Transform t)
    {
        Canvas canvas = t.GetComponent<Canvas>();
        return (canvas == null || canvas.enabled) && (t.parent == null || Shown(t.parent));
    }

    /// <summary>
    /// Builds a throwaway DropdownSample with its private fields wired as the inspector would, sets
    /// both values and prints the text that OnButtonClick writes.
    /// </summary>
    static void Dropdown(int withoutPlaceholder, int withPlaceholder)
    {
        var root = new GameObject("DropdownSample");
        DropdownSample sample = root.AddComponent<DropdownSample>();
        TextMeshProUGUI text = root.AddComponent<TextMeshProUGUI>();
        TMP_Dropdown first = Scenes.Make<TMP_Dropdown>("DropdownWithoutPlaceholder", root.transform);
        TMP_Dropdown second = Scenes.Make<TMP_Dropdown>("DropdownWithPlaceholder", root.transform);
        Scenes.Set(sample, "text", text);
        Scenes.Set(sample, "dropdownWithoutPlaceholder", first);
        Scenes.Set(sample, "dropdownWithPlaceholder", second);
        first.value = withoutPlaceholder;
        second.value = withPlaceholder;
        sample.OnButtonClick();
        Console.WriteLine(text.text);
        // Destroy only queues the object, so it stays in the world until the end of the next frame
        // that "wait" runs.
        UnityEngine.Object.Destroy(root);
    }
}
