/*
 * Runs a two-player rhythm minigame in which notes spawn at random in four columns per player,
 * fall at the shared static fallingSpeed and are caught by trigger zones. GameManager calls
 * StartGame after the scene loads. InputDetected maps a face button to a column: a press with a
 * note in that column's zone destroys the note, and a press on an empty zone costs a point. A note
 * leaving its zone unhit also costs a point, through the zone calling ReducePlayerOneHealth or
 * ReducePlayerTwoHealth. Notes fall faster and spawn more densely as play goes on. When one
 * player's points run out, the other wins: GameManager health drops, result banners show, and
 * after 3.5 seconds the match continues and this scene unloads.
 */
using MoreMountains.Feedbacks;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.InputSystem;

public class GuitarHeroManager : MonoBehaviour
{
    public Canvas left;
    public Canvas right;
    /// <summary>
    /// Reassigned in Awake each time the scene loads; falling objects and trigger zones reach the
    /// manager through it.
    /// </summary>
    public static GuitarHeroManager Instance { get; private set; }
    /// <summary>
    /// Gates spawning and difficulty growth in Update. Falling objects destroy themselves once it
    /// is false, so clearing it empties the board.
    /// </summary>
    public bool guitarHeroActive;

    /// <summary>
    /// Each flag is cleared while its spawn coroutine waits, so each player has at most one pending
    /// spawn.
    /// </summary>
    private bool canSpawnOne = true;
    private bool canSpawnTwo = true;

    private bool isFailed = false;

    [Header("Player 1")]
    public int player1Health = 0;
    /// <summary>
    /// The spawn coroutine picks a column from this array's length and uses the same index into
    /// SpawnPositions and Columns, so those arrays need at least as many entries.
    /// </summary>
    [SerializeField] GuitarHeroFallingObject[] Player1FallingObjects;
    [SerializeField] Transform[] Player1SpawnPositions;
    [SerializeField] GameObject[] Player1Columns;
    /// <summary>
    /// Ordered by column: West 0, East 1, North 2, South 3, matching InputDetected.
    /// </summary>
    [SerializeField] GuitarHeroTriggerZone[] Player1TriggerZones;

    [Header("Player 2")]
    public int player2Health = 0;
    [SerializeField] GuitarHeroFallingObject[] Player2FallingObjects;
    [SerializeField] Transform[] Player2SpawnPositions;
    [SerializeField] GameObject[] Player2Columns;
    [SerializeField] GuitarHeroTriggerZone[] Player2TriggerZones;

    [SerializeField] private float timeBetweenSpawnsMin = 0.1f;
    [SerializeField] private float timeBetweenSpawnsMax = 0.5f;

    /// <summary>
    /// One image per point. A lost point hides the image at the new health value, so with 3 points
    /// the first miss hides index 2.
    /// </summary>
    [SerializeField] Image[] PlayerOnePoints;
    [SerializeField] Image[] PlayerTwoPoints;

    [SerializeField] private MMF_Player player1Hit;
    [SerializeField] private MMF_Player player2Hit;

    /// <summary>
    /// Seconds until the next spawn-gap reduction; refilled to 7 each time it runs out.
    /// </summary>
    private float spawnSpeedCounter = 7f;
    /// <summary>
    /// Static so falling objects can read it without a reference; reset in Start because static
    /// values outlive a scene reload.
    /// </summary>
    public static float fallingSpeed = 0.2f;

    private void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        Debug.Log(Player1FallingObjects.Length);
        fallingSpeed = 0.2f;
        timeBetweenSpawnsMax = 0.5f;
        spawnSpeedCounter = 7f;

        foreach (Image point in PlayerOnePoints)
        {
            point.enabled = true;
        }

        foreach (Image point in PlayerTwoPoints)
        {
            point.enabled = true;
        }
    }

    void Update()
    {
        if (!guitarHeroActive) return;

        // A new spawn coroutine starts only after the previous one for that player has spawned its
        // note.
        if (canSpawnOne)
        {
            StartCoroutine(SpawnFallingObjectPlayerOne());
        }

        if (canSpawnTwo)
        {
            StartCoroutine(SpawnFallingObjectPlayerTwo());
        }

        spawnSpeedCounter -= Time.deltaTime;

        // Every 7 seconds the maximum gap drops by 0.05. With the defaults it goes from 0.5 toward
        // 0.1 over about 56 seconds. Because the test comes before the subtraction, it can end one
        // step below the minimum.
        if (spawnSpeedCounter <= 0)
        {
            spawnSpeedCounter = 7f;
            if (timeBetweenSpawnsMax >= timeBetweenSpawnsMin)
            {
                timeBetweenSpawnsMax -= 0.05f;
            }
        }

        // Adds the square of the frame time each frame, so growth depends on frame rate. At 60 fps
        // each frame adds about 0.00028, about 0.017 per second; at 30 fps it is about 0.033 per
        // second.
        fallingSpeed += Time.deltaTime * Time.deltaTime;

        // Stops spawning as soon as either player has no points left.
        if (player1Health <= 0 || player2Health <= 0)
        {
            guitarHeroActive = false;
        }
    }

    public void StartGame()
    {
        guitarHeroActive = true;
    }

    public void FailedAttempt()
    {
        isFailed = true;
        Debug.Log("Failed attempt");
    }

    /// <summary>
    /// Buttons other than the four face directions are ignored.
    /// </summary>
    public void InputDetected(int playerIndex, Buttons button)
    {
        switch (button)
        {
            case Buttons.West:
                PerformAction(playerIndex, 0);
                break;
            case Buttons.East:
                PerformAction(playerIndex, 1);
                break;
            case Buttons.North:
                PerformAction(playerIndex, 2);
                break;
            case Buttons.South:
                PerformAction(playerIndex, 3);
                break;
            default:
                break;
        }
    }

    void PerformAction(int playerIndex, int index)
    {
        if (playerIndex == 0)
        {
            // For player 1, a note already being destroyed counts as an empty zone, so that press
            // is a miss.
            if (Player1TriggerZones[index].objectInZone && !Player1TriggerZones[index].isBeingDestroyed)
            {
                Player1TriggerZones[index].DestroyFallingObject();
            }
            else
            {
                Debug.Log("Player 1 missed");
                player1Health--;
                player1Hit.PlayFeedbacks();
                // Further presses can push health below zero, and this check keeps the image index
                // in range.
                if (player1Health >= 0)
                {
                    PlayerOnePoints[player1Health].enabled = false;
                }
                // This can run again on later misses, but the Lost methods act only while the game
                // is active, so GameManager health drops once.
                if (player1Health <= 0)
                {
                    Player2Won();
                }
            }
        }
        else if (playerIndex == 1)
        {
            if (Player2TriggerZones[index].objectInZone)
            {
                Player2TriggerZones[index].DestroyFallingObject();
            }
            else
            {
                Debug.Log("Player 2 missed");
                player2Health--;
                player2Hit.PlayFeedbacks();
                if (player2Health >= 0)
                {
                    PlayerTwoPoints[player2Health].enabled = false;
                }
                if (player2Health <= 0)
                {
                    Player1Won();
                }
            }
        }
    }

    private IEnumerator SpawnFallingObjectPlayerOne()
    {
        canSpawnOne = false;

        // Waits a random time between the current minimum and maximum gap, both in seconds.
        yield return new WaitForSeconds(Random.Range(timeBetweenSpawnsMin, timeBetweenSpawnsMax));

        int rand = Random.Range(0, Player1FallingObjects.Length);
        // Spawns under the chosen spawn point, then reparents the note to its column while keeping
        // its world position, so it falls inside that column.
        GuitarHeroFallingObject fallingObj = Instantiate(Player1FallingObjects[rand], Player1SpawnPositions[rand]);
        fallingObj.transform.SetParent(Player1Columns[rand].transform, true);

        canSpawnOne = true;

    }

    private IEnumerator SpawnFallingObjectPlayerTwo()
    {
        canSpawnTwo = false;

        yield return new WaitForSeconds(Random.Range(timeBetweenSpawnsMin, timeBetweenSpawnsMax));

        int rand = Random.Range(0, Player2FallingObjects.Length);
        GuitarHeroFallingObject fallingObj = Instantiate(Player2FallingObjects[rand], Player2SpawnPositions[rand]);
        fallingObj.transform.SetParent(Player2Columns[rand].transform, true);

        canSpawnTwo = true;
    }

    /// <summary>
    /// The loser is handled before the game is deactivated, because the Lost methods do nothing
    /// once guitarHeroActive is false.
    /// </summary>
    private void Player1Won()
    {
        Player2Lost();
        guitarHeroActive = false;
    }

    private void Player2Won()
    {
        Player1Lost();
        guitarHeroActive = false;
    }

    private void Player1Lost()
    {
        if (guitarHeroActive)
        {
            Debug.Log("Player1 Lost fr");
            GameManager.Instance.player1Health--;
            // Hides both play canvases and reuses the start texts as result banners, hiding their
            // first child.
            left.enabled = false;
            right.enabled = false;
            MainMenuUIManager.Instance.start1.gameObject.SetActive(true);
            MainMenuUIManager.Instance.start2.gameObject.SetActive(true);
            MainMenuUIManager.Instance.start1.transform.GetChild(0).gameObject.SetActive(false);
            MainMenuUIManager.Instance.start2.transform.GetChild(0).gameObject.SetActive(false);
            MainMenuUIManager.Instance.start1.text = "You Lost!";
            MainMenuUIManager.Instance.start2.text = "You Won!";
            StartCoroutine(UnloadCurrentSceneAsync());

        }
    }
    private IEnumerator UnloadCurrentSceneAsync()
    {
        // Leaves the result banners up for 3.5 seconds. MinigameFinished then starts the break or
        // last stand before this scene unloads.
        yield return new WaitForSeconds(3.5f);
        GameManager.Instance.MinigameFinished();
        yield return SceneManager.UnloadSceneAsync("GuitarHero");
    }
    private void Player2Lost()
    {
        if (guitarHeroActive)
        {
            Debug.Log("Player2 Lost fr");
            GameManager.Instance.player2Health--;
            left.enabled = false;
            right.enabled = false;
            MainMenuUIManager.Instance.start1.gameObject.SetActive(true);
            MainMenuUIManager.Instance.start2.gameObject.SetActive(true);
            MainMenuUIManager.Instance.start1.transform.GetChild(0).gameObject.SetActive(false);
            MainMenuUIManager.Instance.start2.transform.GetChild(0).gameObject.SetActive(false);
            MainMenuUIManager.Instance.start1.text = "You Won!";
            MainMenuUIManager.Instance.start2.text = "You Lost!";
            StartCoroutine(UnloadCurrentSceneAsync());


        }

    }

    /// <summary>
    /// Called by a player 1 trigger zone when a note leaves it unhit; same point loss and win check
    /// as a missed press.
    /// </summary>
    public void ReducePlayerOneHealth()
    {
        Debug.Log("Player 1 too slow");
        player1Health--;
        player1Hit.PlayFeedbacks();
        if (player1Health >= 0)
        {
            PlayerOnePoints[player1Health].enabled = false;
        }
        if (player1Health <= 0)
        {
            Player2Won();
        }
    }

    /// <summary>
    /// Player 2 counterpart, called by player 2 trigger zones.
    /// </summary>
    public void ReducePlayerTwoHealth()
    {
        Debug.Log("Player 2 too slow");
        player2Health--;
        player2Hit.PlayFeedbacks();
        if (player2Health >= 0)
        {
            PlayerTwoPoints[player2Health].enabled = false;
        }
        if (player2Health <= 0)
        {
            Player1Won();
        }
    }
}
