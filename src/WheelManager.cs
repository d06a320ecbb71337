using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// A wheel that turns for a while and stops on one player's half; that player loses the round.
/// </summary>
public class WheelManager : MonoBehaviour
{
    public void StartGame()
    {
        StartCoroutine(Spin());
    }

    private IEnumerator Spin()
    {
        Debug.Log("The wheel spins...");
        yield return new WaitForSeconds(Random.Range(2f, 4f));

        int loser = Random.Range(0, 2);
        Debug.Log("The wheel stops on Player " + (loser + 1) + "'s half.");
        if (loser == 0)
        {
            GameManager.Instance.player1Health--;
        }
        else
        {
            GameManager.Instance.player2Health--;
        }
        MainMenuUIManager.Instance.ShowResult(loser);

        yield return new WaitForSeconds(3.5f);
        GameManager.Instance.MinigameFinished();
        yield return SceneManager.UnloadSceneAsync("Wheel");
    }
}
