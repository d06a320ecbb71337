using TMPro;
using UnityEngine;

/// <summary>
/// The main scene's UI: each player's join prompt, which the minigames reuse for the round's result,
/// and the break and last-stand texts.
/// </summary>
public class MainMenuUIManager : MonoBehaviour
{
    public static MainMenuUIManager Instance;

    public TextMeshProUGUI start1;
    public TextMeshProUGUI start2;

    [SerializeField] private TextMeshProUGUI breakText;
    [SerializeField] private TextMeshProUGUI lastStandText;

    void Awake()
    {
        Instance = this;
    }

    public void HideStart1Text()
    {
        start1.gameObject.SetActive(false);
    }

    public void HideStart2Text()
    {
        start2.gameObject.SetActive(false);
    }

    public void ShowBreakText()
    {
        breakText.gameObject.SetActive(true);
    }

    public void HideBreakText()
    {
        breakText.gameObject.SetActive(false);
        HideStart1Text();
        HideStart2Text();
    }

    public void ShowLastStandText(int player)
    {
        lastStandText.text = "Last stand for Player " + (player + 1) + "!";
        lastStandText.gameObject.SetActive(true);
    }

    public void HideLastStandText()
    {
        lastStandText.gameObject.SetActive(false);
        HideStart1Text();
        HideStart2Text();
    }

    /// <summary>
    /// Shows a round's result on the prompts, as GuitarHeroManager does: loser is 0 for Player 1.
    /// </summary>
    public void ShowResult(int loser)
    {
        start1.gameObject.SetActive(true);
        start2.gameObject.SetActive(true);
        start1.transform.GetChild(0).gameObject.SetActive(false);
        start2.transform.GetChild(0).gameObject.SetActive(false);
        start1.text = loser == 0 ? "You Lost!" : "You Won!";
        start2.text = loser == 0 ? "You Won!" : "You Lost!";
    }
}
