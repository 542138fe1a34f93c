/*
 * Makes a projectile into a pickup: any contact destroys it without damage and credits value to
 * the CurrencyManager at the contact, while lifespan expiry credits nothing.
 */
using UnityEngine;

public class FarmingCollectible : BaseProjectile
{
    public int value;
    public bool beingCollected = false;

    public override void DoDeath(Transform source)
    {
        if (!dead)
        {
            dead = true;
            if (doLifespanInstance != null)
            {
                StopCoroutine(doLifespanInstance);
                doLifespanInstance = null;
            }
            if (source != null)
            {
                FindObjectOfType<CurrencyManager>().Add(value, source.transform);
            }
            Destroy(this.gameObject);
        }
    }
}
