/*
 * Runs a two-player match as a persistent singleton, with each player's match health starting at 3
 * and shown on two sliders every frame. StartRandomMinigame loads a minigame scene additively.
 * LoadSceneAsync then finds whichever manager that scene contains, sets the player animator flags
 * and calls its StartGame. When a minigame reports back through MinigameFinished, this class
 * either runs a five-second break and loads another random minigame, or, once a player is out,
 * shows the last-stand text and loads the LastStand scene. GoToEnding loads the winner scene in
 * Single mode, which replaces every other scene while this object survives.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using MoreMountains.Feedbacks;
using System.Collections;
using System.Collections.Generic;

public class GameManager : MonoBehaviour
{

    /// <summary>
    /// Set by the first instance to wake and cleared in OnDestroy; other scripts reach the match
    /// state through it.
    /// </summary>
    public static GameManager Instance;

    public Image LastStandFade1;
    public Image LastStandFade2;

    public bool overrideGame = false;
    public string overridenMiniGame;
    /// <summary>
    /// Scene names that the random pick draws from; filled in Awake.
    /// </summary>
    List<string> minigames;
    /// <summary>
    /// Match health for each player, reset to 3 in Awake; minigame managers decrement it directly,
    /// and the sliders show it on a 0 to 3 scale.
    /// </summary>
    public int player1Health;
    public int player2Health;

    bool isGameInProgress;

    public float player1LastStandTime = 6f;
    public float player2LastStandTime = 6f;

    public Slider HealthSlider1;
    public Slider HealthSlider2;

    [SerializeField] private Animator PlayerOneAnim;
    [SerializeField] private Animator PlayerTwoAnim;

    public GameObject JudgeLeftWon;
    public GameObject JudgeLeftLose;
    public GameObject JudgeRightWon;
    public GameObject JudgeRightLose;
    public MMF_Player LeftLose;
    public MMF_Player RightLose;

    /// <summary>
    /// -1 until a last stand begins, then 0 when player 1 is out or 1 when player 2 is out; passed
    /// to the last-stand text.
    /// </summary>
    public int lastStandPlayer = -1;

    /// <summary>
    /// True only when both players' start texts are active in the hierarchy.
    /// </summary>
    public bool bothJoined
    {
        get
        {
            return MainMenuUIManager.Instance.start1.gameObject.activeInHierarchy
                && MainMenuUIManager.Instance.start2.gameObject.activeInHierarchy;
        }
    }


    void Awake()
    {
        // A second GameManager, such as one in a reloaded scene, destroys itself before touching
        // any state, so the live instance keeps its health values.
        if (Instance != this && Instance != null)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;
        // Keeps the manager and its health across Single-mode scene loads.
        DontDestroyOnLoad(gameObject);

        player1Health = 3;
        player2Health = 3;
        isGameInProgress = false;
        minigames = new List<string>();
        minigames.Add("Honk");
        minigames.Add("GuitarHero");
    }

    void Start()
    {
        // The slider range matches the starting health of 3, so a full bar means no lost rounds.
        HealthSlider1.minValue = 0f;
        HealthSlider1.maxValue = 3f;
        HealthSlider2.minValue = 0f;
        HealthSlider2.maxValue = 3f;
    }

    void Update()
    {
        UpdateHealthBar();
    }

    public void StartRandomMinigame()
    {
        isGameInProgress = true;
        string minigameChoice;
        if(overrideGame)
        {
            minigameChoice = overridenMiniGame;
            Debug.Log("FORCED: Starting " + minigameChoice + " minigame");
            StartCoroutine(LoadSceneAsync(minigameChoice, LoadSceneMode.Additive));
            return;
        }
        // Random.Range on ints excludes the upper bound, so with two names the index is 0 or 1
        // with equal chance.
        minigameChoice = minigames[Random.Range(0, minigames.Count)];
        Debug.Log("Starting " + minigameChoice + " minigame");
        StartCoroutine(LoadSceneAsync(minigameChoice, LoadSceneMode.Additive));
    }

    void StartLastStand()
    {
        StartCoroutine(LoadSceneAsync("LastStand", LoadSceneMode.Additive));
    }

    /// <summary>
    /// Waits for the load, then checks for a Honk, GuitarHero, Wheel or LastStand manager in that
    /// order; the first one found is started and yield break skips the rest. If none is found, as
    /// with the ending scenes, nothing more happens.
    /// </summary>
    IEnumerator LoadSceneAsync(string sceneName, LoadSceneMode mode)
    {
        // Yielding the AsyncOperation resumes only after the scene has loaded, so FindObjectOfType
        // can see its objects.
        yield return SceneManager.LoadSceneAsync(sceneName, mode);

        HonkManager honk = FindObjectOfType<HonkManager>();

        if (honk != null)
        {
            PlayerOneAnim.SetBool("Honk", true);
            PlayerOneAnim.SetBool("guitarHero", false);
            PlayerTwoAnim.SetBool("Honk", true);
            PlayerTwoAnim.SetBool("guitarHero", false);
            honk.StartGame();
            yield break;
        }
        GuitarHeroManager guitarHero = FindObjectOfType<GuitarHeroManager>();

        if (guitarHero != null)
        {
            PlayerOneAnim.SetBool("Honk", false);
            PlayerOneAnim.SetBool("guitarHero", true);
            PlayerTwoAnim.SetBool("Honk", false);
            PlayerTwoAnim.SetBool("guitarHero", true);
            guitarHero.StartGame();
            yield break;
        }
        WheelManager wheel = FindObjectOfType<WheelManager>();

        if (wheel != null)
        {
            wheel.StartGame();
            yield break;
        }

        LastStandManager lastStand = FindObjectOfType<LastStandManager>();

        // Last stand reuses the Honk animator flags; Wheel sets no flags at all.
        if (lastStand != null)
        {
            PlayerOneAnim.SetBool("Honk", true);
            PlayerOneAnim.SetBool("guitarHero", false);
            PlayerTwoAnim.SetBool("Honk", true);
            PlayerTwoAnim.SetBool("guitarHero", false);
            lastStand.StartGame();
            yield break;
        }
    }


    public void MinigameFinished()
    {
        Debug.Log("Minigame finished.");

        // Both fades are hidden first, so at most one shows after a last stand begins.
        LastStandFade1.enabled = false;
        LastStandFade2.enabled = false;

        // While both players still have health, the loop continues. If both have reached zero, the
        // player 1 branch runs because it is tested first.
        if (player1Health > 0 && player2Health > 0)
        {
            StartCoroutine(BreakTime());
            return;
        }
        if(player1Health <= 0)
        {
            lastStandPlayer = 0;
            LastStandFade2.enabled = true;
            StartCoroutine(LastStandTime());
            return;
        }
        if(player2Health <= 0)
        {
            lastStandPlayer = 1;
            LastStandFade1.enabled = true;
            StartCoroutine(LastStandTime());
            return;
        }
    }

    /// <summary>
    /// Clears both animator flags, shows the break text for five seconds, then starts the next
    /// random minigame, which closes the play loop.
    /// </summary>
    IEnumerator BreakTime()
    {
        PlayerOneAnim.SetBool("Honk", false);
        PlayerOneAnim.SetBool("guitarHero", false);
        PlayerTwoAnim.SetBool("Honk", false);
        PlayerTwoAnim.SetBool("guitarHero", false);
        Debug.Log("Break time");
        MainMenuUIManager.Instance.ShowBreakText();
        yield return new WaitForSeconds(5f);
        MainMenuUIManager.Instance.HideBreakText();
        Debug.Log("Break time OVER");
        StartRandomMinigame();
    }

    /// <summary>
    /// Shows whose last stand it is for five seconds, then loads the LastStand scene additively.
    /// </summary>
    IEnumerator LastStandTime()
    {
        Debug.Log("Last Stand");
        MainMenuUIManager.Instance.ShowLastStandText(lastStandPlayer);
        yield return new WaitForSeconds(5f);
        MainMenuUIManager.Instance.HideLastStandText();
        StartLastStand();
    }

    /// <summary>
    /// After two seconds, the player with no health left decides which winner scene is loaded.
    /// </summary>
    IEnumerator GoToEnding()
    {
        yield return new WaitForSeconds(2f);
        if (player1Health <= 0)
        {
            StartCoroutine(LoadSceneAsync("Player2_Won", LoadSceneMode.Single));
        }
        else if(player2Health <= 0)
        {
            StartCoroutine(LoadSceneAsync("Player1_Won", LoadSceneMode.Single));
        }
        else
        {
            Debug.LogError("this shouldn't happen :c");
        }
    }

    /// <summary>
    /// Both branches only log which player lost and then defer to GoToEnding, which checks the
    /// health values again.
    /// </summary>
    public void GameOver()
    {
        if(player1Health <= 0) {
            Debug.Log("Player 1 lost the game.");
            StartCoroutine(GoToEnding());
            return;
        }
        Debug.Log("Player 2 lost the game.");
        StartCoroutine(GoToEnding());
    }

    void OnDestroy()
    {
        // Only the live instance clears the reference, so a duplicate destroyed in Awake leaves
        // Instance pointing at the original.
        if (Instance == this)
        {
            Instance = null;
        }
    }

    public void UpdateHealthBar()
    {
        HealthSlider1.value = player1Health;
        HealthSlider2.value = player2Health;
    }
}
