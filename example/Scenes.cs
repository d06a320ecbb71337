// The scenes, built in code with the values that the inspector would hold; private [SerializeField]
// fields are set through reflection, as Unity's serializer sets them. No art: objects are plain.
using System;
using System.Reflection;
using MoreMountains.Feedbacks;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Each builder runs when SceneManager loads its name and makes plain objects with the values that
/// GameManager and the minigames read.
/// </summary>
public static class Scenes
{
    public static void Register()
    {
        SceneManager.Register("main", MainScene);
        SceneManager.Register("GuitarHero", GuitarHero);
        // The Honk, LastStand and Wheel scenes each hold nothing but their manager object.
        SceneManager.Register("Honk", () => Make<HonkManager>("HonkManager"));
        SceneManager.Register("LastStand", () => Make<LastStandManager>("LastStandManager"));
        SceneManager.Register("Wheel", () => Make<WheelManager>("Wheel"));
        SceneManager.Register("Player1_Won", () => Ending(1));
        SceneManager.Register("Player2_Won", () => Ending(2));
    }

    /// <summary>
    /// worldPositionStays is false, so the new object keeps a local position of zero and sits
    /// exactly on its parent; a null parent leaves it at the root.
    /// </summary>
    public static T Make<T>(string name, Transform parent = null) where T : Component
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent, false);
        return go.AddComponent<T>();
    }

    public static void Set(object target, string field, object value)
    {
        // GetField finds public or private instance fields declared on the runtime type; a wrong
        // name gives null, and SetValue then throws NullReferenceException.
        FieldInfo f = target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        // An int meant for an enum field is converted first, so Side can pass the column index 2
        // where an enum is expected.
        f.SetValue(target, f.FieldType.IsEnum ? Enum.ToObject(f.FieldType, value) : value);
    }

    static TextMeshProUGUI Text(string name, string text, bool shown = true)
    {
        TextMeshProUGUI t = Make<TextMeshProUGUI>(name);
        t.text = text;
        // A hidden text's object is inactive, so Engine.Find and therefore Look skip it until
        // something calls SetActive(true).
        t.gameObject.SetActive(shown);
        return t;
    }

    static Slider Bar(string name)
    {
        Slider bar = Make<Slider>(name);
        // Both bars start full at 3, the same as the starting health that GuitarHero gives each
        // player.
        bar.maxValue = 3f;
        bar.value = 3f;
        return bar;
    }

    static void MainScene()
    {
        // This is the tag that Side later puts into each CanvasCameraSetter's TagName.
        Make<Camera>("Main Camera").gameObject.tag = "MainCamera";

        MainMenuUIManager ui = Make<MainMenuUIManager>("MainMenuUI");
        ui.start1 = Text("Start1", "Player 1: press a button to join");
        ui.start2 = Text("Start2", "Player 2: press a button to join");
        // Each icon must be its prompt's first child, because ShowResult hides GetChild(0) when it
        // shows a result.
        Make<Image>("ButtonIcon1", ui.start1.transform);
        Make<Image>("ButtonIcon2", ui.start2.transform);
        // breakText and lastStandText are private, so they are set by reflection rather than
        // assigned.
        Set(ui, "breakText", Text("BreakText", "Break time!", false));
        Set(ui, "lastStandText", Text("LastStandText", "", false));

        GameManager game = Make<GameManager>("GameManager");
        game.HealthSlider1 = Bar("HealthBar1");
        game.HealthSlider2 = Bar("HealthBar2");
        game.LastStandFade1 = Make<Image>("LastStandFade1");
        game.LastStandFade2 = Make<Image>("LastStandFade2");
        // The fades start disabled, which also keeps Look from listing them.
        game.LastStandFade1.enabled = false;
        game.LastStandFade2.enabled = false;
        // The judge texts start hidden; HonkManager shows two of them on a loss and hides all four
        // 3.5 seconds later.
        game.JudgeLeftWon = Text("JudgeLeftWon", "Judge: left wins", false).gameObject;
        game.JudgeLeftLose = Text("JudgeLeftLose", "Judge: left loses", false).gameObject;
        game.JudgeRightWon = Text("JudgeRightWon", "Judge: right wins", false).gameObject;
        game.JudgeRightLose = Text("JudgeRightLose", "Judge: right loses", false).gameObject;
        game.LeftLose = Make<MMF_Player>("LeftLose");
        game.RightLose = Make<MMF_Player>("RightLose");
        Set(game, "PlayerOneAnim", Make<Animator>("Player1"));
        Set(game, "PlayerTwoAnim", Make<Animator>("Player2"));
    }

    static void GuitarHero()
    {
        GuitarHeroManager manager = Make<GuitarHeroManager>("GuitarHeroManager");
        manager.player1Health = 3;
        manager.player2Health = 3;
        // The two canvases sit at x = -3 and x = 3, so their columns never overlap.
        manager.left = Side(manager, "Player1", "PlayerOne", -3f);
        manager.right = Side(manager, "Player2", "PlayerTwo", 3f);
        Set(manager, "player1Hit", Make<MMF_Player>("Player1Hit"));
        Set(manager, "player2Hit", Make<MMF_Player>("Player2Hit"));
    }

    /// <summary>
    /// One player's canvas: three point images and four columns, each with a spawn point one unit
    /// above its trigger zone, so that a note reaches the zone in about four seconds.
    /// </summary>
    static Canvas Side(GuitarHeroManager manager, string player, string points, float x)
    {
        CanvasCameraSetter setter = Make<CanvasCameraSetter>(player + "Canvas");
        setter.TagName = "MainCamera";
        Transform canvas = setter.transform;
        // The canvas is placed before any child is added, so every column position is relative to
        // this x.
        canvas.position = new Vector2(x, 0f);

        var images = new Image[3];
        for (int i = 0; i < images.Length; i++)
        {
            images[i] = Make<Image>(player + "Point" + (i + 1), canvas);
        }

        var notes = new GuitarHeroFallingObject[4];
        var spawns = new Transform[4];
        var columns = new GameObject[4];
        var zones = new GuitarHeroTriggerZone[4];
        for (int i = 0; i < 4; i++)
        {
            // Casting the index gives the button names in order, so column 0 of Player1 is
            // "Player1West".
            string name = player + (Buttons)i;
            columns[i] = new GameObject(name + "Column");
            columns[i].transform.SetParent(canvas, false);
            // Local x values are -1.5, -0.5, 0.5 and 1.5, so on the left canvas the columns stand
            // at world x -4.5 to -1.5.
            columns[i].transform.localPosition = new Vector2(i - 1.5f, 0f);
            spawns[i] = new GameObject(name + "Spawn").transform;
            spawns[i].SetParent(columns[i].transform, false);
            // The spawn is one unit above its zone, which sits at the column's origin.
            spawns[i].localPosition = new Vector2(0f, 1f);
            zones[i] = Make<GuitarHeroTriggerZone>(name + "Zone", columns[i].transform);
            // A zone of 0.5 by 0.2 and a note of 0.2 by 0.1 overlap once the note's centre is
            // within 0.15 of the zone's centre in y, following the half-size test in Engine's
            // trigger check.
            zones[i].gameObject.AddComponent<Collider2D>().size = new Vector2(0.5f, 0.2f);
            // The flag is true only for the canvas named "Player1".
            Set(zones[i], "isPlayerOne", player == "Player1");

            var note = new GameObject(name + "Note");
            note.AddComponent<Collider2D>().size = new Vector2(0.2f, 0.1f);
            notes[i] = note.AddComponent<GuitarHeroFallingObject>();
            Set(notes[i], "objType", i);
            // The note template leaves the world, so it never updates or collides itself; only
            // copies made by Instantiate come into play.
            Engine.Prefab(note);
        }
        // The field names are built from the arguments, for example "Player1FallingObjects" and
        // "PlayerOnePoints", so they must match GuitarHeroManager's own field names exactly.
        Set(manager, player + "FallingObjects", notes);
        Set(manager, player + "SpawnPositions", spawns);
        Set(manager, player + "Columns", columns);
        Set(manager, player + "TriggerZones", zones);
        Set(manager, points + "Points", images);
        return setter.GetComponent<Canvas>();
    }

    static void Ending(int winner)
    {
        // Winner 2 shows "Player 2 won! New Game?", and the "newgame" command looks up the
        // EndingManager made next.
        Text("WinnerText", "Player " + winner + " won! New Game?");
        Make<EndingManager>("EndingManager");
    }
}
