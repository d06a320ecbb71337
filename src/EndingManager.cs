/*
 * Starts a new game by destroying the persisting GameManager and then loading the main scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement; 

public class EndingManager : MonoBehaviour
{
    public void OnStartNewGame()
    {
        DestroyImmediate(GameManager.Instance.gameObject);

        SceneManager.LoadScene("main");
    }
}
