/*
 * Collector turret whose shot claims the farming collectible at its target, pulls it toward the
 * turret over time, then passes the turret's transform to the collectible's DoDeath.
 */
using System.Collections;
using UnityEngine;

public class CollectorFunctionality : PlacementFunctionality
{
    public override GameObject Fire()
    {
        FarmingCollectible farmingCollectible = target.GetComponent<FarmingCollectible>();
        // If another collector already claimed this collectible, no pull starts; fireTimer and
        // canShoot are reset instead.
        if (farmingCollectible.beingCollected)
        {
            fireTimer = 0f;
            canShoot = true;
        }
        else
        {
            farmingCollectible.beingCollected = true;
            StartCoroutine(LerpToCentre());
        }
        return gameObject;
    }

    IEnumerator LerpToCentre()
    {
        // The target is held locally for the whole pull, and the null check catches the
        // collectible being destroyed partway.
        Transform localTarget = target;
        float lerp = 0;
        bool cancelled = false;
        Vector3 startPos = localTarget.position;

        while (lerp < 1 && !cancelled)
        {
            if (localTarget == null)
            {
                cancelled = true;
                yield return null;
            }
            else
            {
                localTarget.transform.position = Vector3.Lerp(startPos, transform.position + rangeOffset, lerp);
                yield return null;
                // lerp grows by the current level's fire rate per second; at a rate of 2 the pull
                // takes about half a second.
                lerp += Time.deltaTime * fireRate[level - 1];
            }
        }

        if (!cancelled && localTarget != null)
        {
            localTarget.GetComponent<FarmingCollectible>().DoDeath(transform);
        }
    }
}
