/*
 * Sends four face-button presses from a PlayerInput to whichever minigame manager is currently
 * running, and tags each press with the player's index. Awake caches the PlayerInput and its
 * index, then hides the main-menu start prompt for player 0 or 1. Each handler checks GuitarHero
 * first, then Honk, then LastStand. Only the first active manager gets the press, and a press is
 * dropped when no manager is active.
 */
using MoreMountains.Feedbacks;
using UnityEngine;
using UnityEngine.InputSystem;

/// <summary>
/// Guarantees that the GetComponent call in Awake finds a PlayerInput.
/// </summary>
[RequireComponent(typeof(PlayerInput))]
public class Player : MonoBehaviour
{
    /// <summary>
    /// Cached once in Awake and passed with every press so managers can tell players apart.
    /// </summary>
    int playerIndex;
    PlayerInput playerInput;

    private void Awake()
    {
        playerInput = GetComponent<PlayerInput>();
        playerIndex = playerInput.playerIndex;

        // Only indices 0 and 1 have a start prompt; other players are only logged.
        if ( playerIndex == 0)
        {
            MainMenuUIManager.Instance.HideStart1Text();
        }
        else if ( playerIndex == 1)
        {
           MainMenuUIManager.Instance.HideStart2Text();
        }
        Debug.Log($"Player {playerIndex} joined.");
    }

    /// <summary>
    /// The name follows PlayerInput's message convention of On plus the action name.
    /// </summary>
    void OnWest()
    {
        // The null checks let presses arrive safely in scenes where a manager does not exist.
        if(GuitarHeroManager.Instance != null && GuitarHeroManager.Instance.guitarHeroActive)
        {
            GuitarHeroManager.Instance.InputDetected(playerIndex, Buttons.West);
        }
        else if(HonkManager.Instance != null && HonkManager.Instance.hasGameStarted)
        {
            HonkManager.Instance.ButtonPressed(playerIndex, Buttons.West);
        }
       else if(LastStandManager.Instance != null && LastStandManager.Instance.hasStarted)
        {
            LastStandManager.Instance.ButtonPressed(playerIndex, Buttons.West);
        }
    }
    /// <summary>
    /// Uses the same priority order as OnWest, for the East button.
    /// </summary>
    void OnEast()
    {
        if(GuitarHeroManager.Instance != null && GuitarHeroManager.Instance.guitarHeroActive)
        {
            GuitarHeroManager.Instance.InputDetected(playerIndex, Buttons.East);
        }
        else if(HonkManager.Instance != null && HonkManager.Instance.hasGameStarted)
        {
            HonkManager.Instance.ButtonPressed(playerIndex, Buttons.East);
        }
       else if(LastStandManager.Instance != null && LastStandManager.Instance.hasStarted)
        {
            LastStandManager.Instance.ButtonPressed(playerIndex, Buttons.East);
        }
    }
    /// <summary>
    /// Uses the same priority order as OnWest, for the North button.
    /// </summary>
    void OnNorth()
    {
        if(GuitarHeroManager.Instance != null && GuitarHeroManager.Instance.guitarHeroActive)
        {
            GuitarHeroManager.Instance.InputDetected(playerIndex, Buttons.North);
        }
        else if(HonkManager.Instance != null && HonkManager.Instance.hasGameStarted)
        {
            HonkManager.Instance.ButtonPressed(playerIndex, Buttons.North);
        }
       else if(LastStandManager.Instance != null  && LastStandManager.Instance.hasStarted)
        {
            LastStandManager.Instance.ButtonPressed(playerIndex,Buttons.North);
        }

    }
    /// <summary>
    /// Uses the same priority order as OnWest, for the South button.
    /// </summary>
    void OnSouth()
    {
        if(GuitarHeroManager.Instance != null && GuitarHeroManager.Instance.guitarHeroActive)
        {
            GuitarHeroManager.Instance.InputDetected(playerIndex, Buttons.South);
        }
        else if(HonkManager.Instance != null && HonkManager.Instance.hasGameStarted)
        {
            HonkManager.Instance.ButtonPressed(playerIndex, Buttons.South);
        }
       else if(LastStandManager.Instance != null && LastStandManager.Instance.hasStarted)
        {
            LastStandManager.Instance.ButtonPressed(playerIndex, Buttons.South);
        }

    }

}
