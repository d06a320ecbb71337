/*
 * Runs the honk race: StartGame clears both counts, and every press from player index 0 or 1 adds
 * to that player's count. The first count to reach honksToWin costs the other player one health in
 * GameManager and shows the judge texts and the round result. A coroutine then waits 3.5 seconds,
 * hides the judges, calls GameManager.MinigameFinished and unloads the Honk scene.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// A honking race: any button is one honk, and the first player to honksToWin wins the round.
/// </summary>
public class HonkManager : MonoBehaviour
{
    public static HonkManager Instance;
    public bool hasGameStarted;

    [SerializeField] private int honksToWin = 10;

    private int player1Honks;
    private int player2Honks;

    void Awake()
    {
        Instance = this;
    }

    public void StartGame()
    {
        player1Honks = 0;
        player2Honks = 0;
        hasGameStarted = true;
        Debug.Log("Honk! First to " + honksToWin + " honks wins.");
    }

    public void ButtonPressed(int playerIndex, Buttons button)
    {
        if (playerIndex == 0)
        {
            // Any index other than 0 or 1 adds nothing but still runs the win check below.
            player1Honks++;
        }
        else if (playerIndex == 1)
        {
            player2Honks++;
        }

        // Player 1 is checked first; reaching the goal means player index 1 loses, so
        // PlayerLost(1).
        if (player1Honks >= honksToWin)
        {
            PlayerLost(1);
        }
        else if (player2Honks >= honksToWin)
        {
            PlayerLost(0);
        }
    }

    private void PlayerLost(int loser)
    {
        hasGameStarted = false;
        GameManager game = GameManager.Instance;
        // 2 - loser turns the loser's index into the winner's number: loser 0 prints "Player 2".
        Debug.Log("Player " + (2 - loser) + " wins the honk race.");
        if (loser == 0)
        {
            game.player1Health--;
            game.JudgeRightWon.SetActive(true);
            game.JudgeLeftLose.SetActive(true);
            game.LeftLose.PlayFeedbacks();
        }
        else
        {
            game.player2Health--;
            game.JudgeLeftWon.SetActive(true);
            game.JudgeRightLose.SetActive(true);
            game.RightLose.PlayFeedbacks();
        }
        MainMenuUIManager.Instance.ShowResult(loser);
        StartCoroutine(UnloadCurrentSceneAsync());
    }

    private IEnumerator UnloadCurrentSceneAsync()
    {
        yield return new WaitForSeconds(3.5f);
        GameManager game = GameManager.Instance;
        game.JudgeLeftWon.SetActive(false);
        game.JudgeLeftLose.SetActive(false);
        game.JudgeRightWon.SetActive(false);
        game.JudgeRightLose.SetActive(false);
        game.MinigameFinished();
        yield return SceneManager.UnloadSceneAsync("Honk");
    }
}
