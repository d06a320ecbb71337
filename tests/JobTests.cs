/*
 * These tests play the game only through command lines passed to Host.Run: joining, forcing and
 * starting a minigame, pressing buttons, advancing time. They then check the loaded scenes,
 * health, texts and captured console output. The constructor restarts the host for each test. The
 * helpers Start, ToLastStand and PlayUntil bring a round to a known state, and Get reads
 * non-public fields by reflection.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The engine stand-in's state is static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>One test a job, played through the host's commands and scenes.</summary>
public class JobTests
{
    /// <summary>
    /// Collects all console output after construction, so tests can check log messages by
    /// substring.
    /// </summary>
    readonly StringWriter log = new StringWriter();

    public JobTests()
    {
        // Output is redirected before Host.Start, so messages written during start-up are captured
        // too.
        Console.SetOut(log);
        Host.Start();
    }

    static GameManager Game => GameManager.Instance;
    static MainMenuUIManager Ui => MainMenuUIManager.Instance;

    static void Run(params string[] lines)
    {
        foreach (string line in lines)
        {
            Host.Run(line);
        }
    }

    /// <summary>
    /// GetField returns null for an unknown or misspelled field name, so a wrong name fails here
    /// with a NullReferenceException. A field of another type fails with an InvalidCastException.
    /// </summary>
    static T Get<T>(object target, string field) =>
        (T)target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(target);

    /// <summary>
    /// Two joins ready both players and force picks the minigame. The 0.1 s wait lets the loaded
    /// round begin.
    /// </summary>
    static void Start(string minigame) => Run("join", "join", "force " + minigame, "start", "wait 0.1");

    /// <summary>During a Honk round: the loser is left at one health, loses, and the last stand starts.</summary>
    static void ToLastStand(int loser)
    {
        // Only the loser's match health is lowered, so a single lost round ends in the last stand.
        if (loser == 0)
        {
            Game.player1Health = 1;
        }
        else
        {
            Game.player2Health = 1;
        }
        // The winner is the other player: loser 0 gives "p2 West" and loser 1 gives "p1 West", ten
        // times each.
        for (int i = 0; i < 10; i++)
        {
            Run("p" + (2 - loser) + " West");
        }
        Run("wait 8.6");
        Assert.Equal(new[] { "main", "LastStand" }, SceneManager.Loaded);
    }

    /// <summary>Runs frames until done, Player 2 hitting every note that reaches a zone.</summary>
    static void PlayUntil(Func<bool> done)
    {
        // Only Player 2's zones are watched, so Player 1's notes are left alone unless the test
        // presses for them.
        var zones = Get<GuitarHeroTriggerZone[]>(GuitarHeroManager.Instance, "Player2TriggerZones");
        // The frame cap of 1200 frames at 0.0167 s, about 20 s, stops a round that never ends; the
        // assertion below then fails instead of hanging.
        for (int frame = 0; frame < 1200 && !done(); frame++)
        {
            Run("wait 0.0167");
            for (int i = 0; i < zones.Length; i++)
            {
                if (zones[i].objectInZone)
                {
                    // A zone's index is cast to Buttons, so zone i is hit with the button whose
                    // enum value is i.
                    Run("p2 " + (Buttons)i);
                }
            }
        }
        Assert.True(done());
    }

    [Fact]
    public void JoinHidesThatPlayersPrompt()
    {
        Run("join");
        // The first join hides only the first prompt.
        Assert.False(Ui.start1.gameObject.activeSelf);
        Assert.True(Ui.start2.gameObject.activeSelf);
        Run("join", "join");
        Assert.False(Ui.start2.gameObject.activeSelf);
        Assert.Contains("Player 2 joined.", log.ToString());
    }

    [Fact]
    public void StartLoadsAMinigameOverMainAndStartsIt()
    {
        // Nothing is forced here, so either minigame may load; the check follows whichever sits
        // after main.
        Run("start", "wait 0.1");
        Assert.True(SceneManager.Loaded[1] == "Honk" ? HonkManager.Instance.hasGameStarted : GuitarHeroManager.Instance.guitarHeroActive);

        // Restarting gives the forced run a fresh host.
        Host.Start();
        Start("GuitarHero");
        Assert.Equal(new[] { "main", "GuitarHero" }, SceneManager.Loaded);
        Assert.True(GuitarHeroManager.Instance.guitarHeroActive);
        Animator animator = Get<Animator>(Game, "PlayerTwoAnim");
        Assert.True(animator.GetBool("guitarHero"));
        Assert.False(animator.GetBool("Honk"));
    }

    [Fact]
    public void RhythmRoundCostsAPointForEachMissAndEnds()
    {
        Start("GuitarHero");
        GuitarHeroManager round = GuitarHeroManager.Instance;
        var zones = Get<GuitarHeroTriggerZone[]>(round, "Player1TriggerZones");

        // Two notes in one zone: the older one leaving neither costs a point nor takes the newer one.
        GuitarHeroTriggerZone zone = Get<GuitarHeroTriggerZone[]>(round, "Player2TriggerZones")[0];
        GuitarHeroFallingObject older = UnityEngine.Object.Instantiate(Get<GuitarHeroFallingObject[]>(round, "Player2FallingObjects")[0], zone.transform);
        Run("wait 0.0167");
        GuitarHeroFallingObject newer = UnityEngine.Object.Instantiate(older, zone.transform);
        Run("wait 0.0167");
        older.transform.position = older.transform.position + Vector2.down;
        Run("wait 0.0167");
        // The older note leaving the zone does not cost Player 2 a point, still 3.
        Assert.Equal(3, round.player2Health);
        Assert.True(zone.objectInZone && zone.GetInZoneFallingObject() == newer);

        // Pressing with no note in the zone costs a point, 3 to 2, and hides the third point
        // image, index 2.
        Run("p1 West");
        Assert.Equal(2, round.player1Health);
        Assert.False(Get<Image[]>(round, "PlayerOnePoints")[2].enabled);

        PlayUntil(() => zones.Any(z => z.objectInZone));
        // The pressed column is the one whose zone holds the note.
        string column = "p1 " + (Buttons)Array.FindIndex(zones, z => z.objectInZone);
        Run(column);
        // The first press hits the note and costs nothing. The repeat finds the zone empty and
        // drops health from 2 to 1.
        Assert.Equal(2, round.player1Health);
        Run(column);
        Assert.Equal(1, round.player1Health);

        // Player 1 now sits idle until the round ends. The round's own health is separate from the
        // match health, which drops by just one.
        PlayUntil(() => !round.guitarHeroActive);
        Assert.Contains("Player 1 too slow", log.ToString());
        Assert.Equal(2, Game.player1Health);
        Assert.Equal(3, Game.player2Health);
        Assert.Equal("You Lost!", Ui.start1.text);
        Assert.Equal("You Won!", Ui.start2.text);
        // After about 3.6 s the minigame is unloaded, leaving only main.
        Run("wait 3.6");
        Assert.Contains("Minigame finished.", log.ToString());
        Assert.Equal(new[] { "main" }, SceneManager.Loaded);
    }

    [Fact]
    public void HonkRoundGoesToTheFirstToTenHonks()
    {
        Start("Honk");
        for (int i = 0; i < 9; i++)
        {
            // Player 2 cycles through the four buttons, so every button counts as a honk.
            Run("p1 West", "p2 " + (Buttons)(i % 4));
        }
        // After nine presses each, Player 2's tenth comes first, so Player 1 loses the round.
        Run("p2 South", "p1 West");
        Assert.Equal(2, Game.player1Health);
        Assert.Equal(3, Game.player2Health);
        Assert.Equal("You Lost!", Ui.start1.text);
        Assert.True(Game.JudgeRightWon.activeSelf && Game.JudgeLeftLose.activeSelf);
        Assert.Equal(1, Game.LeftLose.plays);

        // After 8.6 s the judge is hidden and the next round is loaded and started.
        Run("wait 8.6");
        Assert.False(Game.JudgeRightWon.activeSelf);
        Assert.Equal(new[] { "main", "Honk" }, SceneManager.Loaded);
        Assert.True(HonkManager.Instance.hasGameStarted);
    }

    [Fact]
    public void WheelRoundTakesOnePointFromOnePlayer()
    {
        Start("Wheel");
        Run("wait 4");
        // A total of 5 from 3 + 3 means exactly one player lost exactly one point.
        Assert.Equal(5, Game.player1Health + Game.player2Health);
        Assert.Equal("You Lost!", Game.player1Health == 2 ? Ui.start1.text : Ui.start2.text);
        Run("wait 3.5");
        Assert.Contains("Break time", log.ToString());
        Assert.Equal(new[] { "main" }, SceneManager.Loaded);
    }

    [Fact]
    public void BreakShowsItsTextThenTheNextMinigame()
    {
        Start("Honk");
        for (int i = 0; i < 10; i++)
        {
            Run("p1 North");
        }
        // The next minigame is forced to Wheel before the break ends.
        Run("force Wheel", "wait 4");
        GameObject breakText = Get<TextMeshProUGUI>(Ui, "breakText").gameObject;
        Assert.True(breakText.activeSelf);
        // The break text shows at 4 s and is gone 4.6 s later, once Wheel has loaded.
        Run("wait 4.6");
        Assert.False(breakText.activeSelf);
        Assert.False(Ui.start1.gameObject.activeSelf);
        Assert.Equal(new[] { "main", "Wheel" }, SceneManager.Loaded);
    }

    [Fact]
    public void LastStandIsSurvivedByHonkingOrLostWhenTimeRunsOut()
    {
        // Kept to check that the same manager survives into the ending scene.
        GameManager game = Game;
        Start("Honk");
        ToLastStand(0);
        for (int i = 0; i < 15; i++)
        {
            Run("p2 West");
        }
        Assert.True(LastStandManager.Instance.hasStarted);
        for (int i = 0; i < 15; i++)
        {
            Run("p1 West");
        }
        // Fifteen presses survive the last stand, keeping health at 1; 5.1 s later a new Honk
        // round is loaded.
        Assert.Equal(1, Game.player1Health);
        Run("wait 5.1");
        Assert.Equal(new[] { "main", "Honk" }, SceneManager.Loaded);

        ToLastStand(0);
        // Fourteen presses fall short, so time runs out and Player 2's ending replaces every
        // scene.
        for (int i = 0; i < 14; i++)
        {
            Run("p1 West");
        }
        Run("wait 8");
        Assert.Equal(new[] { "Player2_Won" }, SceneManager.Loaded);
        // The main menu's manager is gone with the main scene.
        Assert.True(Ui == null);
        Assert.Same(game, GameManager.Instance);
    }

    [Fact]
    public void GameOverLoadsTheWinnersEndingTwoSecondsLater()
    {
        Start("Honk");
        ToLastStand(1);
        Run("wait 6");
        Assert.Contains("Player 2 lost the game.", log.ToString());
        // The loss is logged by 6 s, but LastStand is still loaded at 7.8 s; only at 8 s, two
        // seconds after the loss, does the ending scene replace it.
        Run("wait 1.8");
        Assert.Contains("LastStand", SceneManager.Loaded);
        Run("wait 0.2");
        Assert.Equal(new[] { "Player1_Won" }, SceneManager.Loaded);
    }

    [Fact]
    public void NewGameStartsAFreshMatchInMain()
    {
        Start("Honk");
        ToLastStand(1);
        Run("wait 8");
        GameManager old = Game;
        Run("newgame");
        Assert.Equal(new[] { "main" }, SceneManager.Loaded);
        // A new game gets a new manager with full health, 3 each.
        Assert.NotSame(old, Game);
        Assert.Equal(3, Game.player1Health);
        Assert.Equal(3, Game.player2Health);
    }

    [Fact]
    public void HealthBarsFollowTheMatchHealth()
    {
        Game.player2Health = 1;
        // One frame later the sliders show the match health, 3 and 1.
        Run("wait 0.1");
        Assert.Equal(3f, Game.HealthSlider1.value);
        Assert.Equal(1f, Game.HealthSlider2.value);
    }

    [Fact]
    public void CanvasTakesTheTaggedCamera()
    {
        // No one joins here; forcing and starting alone is enough to build the canvases.
        Run("force GuitarHero", "start");
        Camera camera = GameObject.FindGameObjectsWithTag("MainCamera")[0].GetComponent<Camera>();
        Assert.Same(camera, GuitarHeroManager.Instance.left.worldCamera);
        Assert.Same(camera, GuitarHeroManager.Instance.right.worldCamera);
        Assert.Equal(1f, GuitarHeroManager.Instance.left.planeDistance);
    }

    [Fact]
    public void DropdownSampleShowsTheSelectionOrAnError()
    {
        // Selecting 1 and 2 logs both values, while -1 counts as no selection and logs the error.
        Run("dropdown 1 2", "dropdown 1 -1");
        Assert.Contains("Selected values:\n1 - 2", log.ToString());
        Assert.Contains("Error: Please make a selection", log.ToString());
    }
}
