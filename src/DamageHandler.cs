using UnityEngine;

public static class DamageHandler
{
    /// <summary>
    /// Adds a given amount to the health of the desired object, found using a 'HealthHandler' component.
    /// </summary>
    /// <param name="target">Target to damage or heal.</param>
    /// <param name="damage">Amount to damage or heal by.</param>
    public static void Damage(GameObject target, int damage)
    {
        if (target.TryGetComponent<HealthHandler>(out HealthHandler healthHandler))
        {
            // Damage is negated, so a negative value heals.
            healthHandler.AddHealth(-damage);
        }
        else
        {
            // Only logs; no exception is thrown.
            Debug.Log("ERROR:" + target.name + "does not have 'HealthHandler' component.");
        }
    }
}
