using UnityEngine;
using UnityEngine.SceneManagement; 

public class EndingManager : MonoBehaviour
{
    public void OnStartNewGame()
    {
        GameObject game = GameManager.Instance.gameObject;

        // Immediate destruction clears the singleton through OnDestroy, so the reloaded main
        // scene's GameManager becomes the new Instance instead of destroying itself.
        DestroyImmediate(game);

        SceneManager.LoadScene("main");
    }
}
