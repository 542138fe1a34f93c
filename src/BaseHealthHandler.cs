/*
 * Health handler for the base: each health change also refreshes the UI values, and death reports
 * a game loss before running the standard death sequence.
 */
using System.Collections;
using UnityEngine;

public class BaseHealthHandler : HealthHandler
{
    [SerializeField] UIManager uIManager;
    [SerializeField] GameStateManagement gameStateManagement;

    public override void AddHealth(int ammount)
    {
        base.AddHealth(ammount);
        uIManager.UpdateValues();
    }

    public override IEnumerator Die()
    {
        gameStateManagement.GameLose();
        StartCoroutine(base.Die());
        yield return null;
    }
}
