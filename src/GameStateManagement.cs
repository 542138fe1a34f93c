using UnityEngine;

/// <summary>
/// Ends the game when it is lost.
/// </summary>
public class GameStateManagement : MonoBehaviour
{
    [SerializeField] private UIManager uIManager;
    [SerializeField] private GameObject loseScreen;

    public void GameLose()
    {
        // Concluded before the screen shows, so no glyph animates over it.
        uIManager.isGameConcluded = true;
        loseScreen.SetActive(true);
    }
}
