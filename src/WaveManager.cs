using UnityEngine;
using TMPro;

/// <summary>
/// Counts the enemies killed and shows the count.
/// </summary>
public class WaveManager : MonoBehaviour
{
    public int killCount;
    [SerializeField] private UIManager uIManager;
    [SerializeField] private TextMeshProUGUI killCountText;

    public void UpdateKillCount()
    {
        killCount++;
        uIManager.UpdateIntValue(-1, killCount, killCountText);
    }
}
