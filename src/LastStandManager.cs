/*
 * Gives GameManager.lastStandPlayer one chance at survival. StartGame loads that player's own time
 * and Update counts it down each frame. Reaching honksToSurvive presses first sets the player back
 * to 1 health, unloads the scene and calls MinigameFinished; if time runs out first, GameOver is
 * called instead.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// A player at zero health honks honksToSurvive times within their last-stand time to stay in the
/// match; otherwise the match is lost.
/// </summary>
public class LastStandManager : MonoBehaviour
{
    public static LastStandManager Instance;
    public bool hasStarted;

    [SerializeField] private int honksToSurvive = 15;

    private int honks;
    private float timeLeft;

    void Awake()
    {
        Instance = this;
    }

    void Update()
    {
        // hasStarted is false before StartGame and after either ending, so GameOver and the
        // survival path can each fire only once.
        if (!hasStarted)
        {
            return;
        }
        timeLeft -= Time.deltaTime;
        if (timeLeft <= 0)
        {
            hasStarted = false;
            Debug.Log("Time's up!");
            GameManager.Instance.GameOver();
        }
    }

    public void StartGame()
    {
        GameManager game = GameManager.Instance;
        timeLeft = game.lastStandPlayer == 0 ? game.player1LastStandTime : game.player2LastStandTime;
        honks = 0;
        hasStarted = true;
        Debug.Log("Player " + (game.lastStandPlayer + 1) + ": honk " + honksToSurvive + " times in " + timeLeft + " seconds!");
    }

    public void ButtonPressed(int playerIndex, Buttons button)
    {
        GameManager game = GameManager.Instance;
        // Presses from the other player are ignored.
        if (playerIndex != game.lastStandPlayer)
        {
            return;
        }
        honks++;
        if (honks < honksToSurvive)
        {
            return;
        }
        hasStarted = false;
        Debug.Log("Player " + (playerIndex + 1) + " survived the last stand!");
        if (playerIndex == 0)
        {
            game.player1Health = 1;
        }
        else
        {
            game.player2Health = 1;
        }
        // The scene is unloaded before MinigameFinished is called, with no delay, unlike Honk's
        // 3.5-second pause.
        SceneManager.UnloadSceneAsync("LastStand");
        game.MinigameFinished();
    }
}
