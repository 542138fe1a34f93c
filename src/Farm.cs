/*
 * Farm turret that never aims, fires only while isFarmEnabled, and sets each spawned collectible's
 * value from the collectibleValue entry for its level.
 */
using UnityEngine;

public class Farm : ProjectileTurret
{
    [HideInInspector] public int[] collectibleValue;
    [HideInInspector] public int[] bonusComplexity;
    public bool isFarmEnabled;

    public override void SetStats()
    {
        base.SetStats();
        foreach (Stat stat in stats)
        {
            if (stat.type == StatType.CollectibleValue)
            {
                // Stat values are floats and are converted for these int arrays.
                collectibleValue = FlooredFloatsToInts(stat.values);
            }
            else if (stat.type == StatType.BonusComplexity)
            {
                bonusComplexity = FlooredFloatsToInts(stat.values);
            }
        }
        // CheckAndAssignValue works on float arrays, so both int arrays are converted to floats
        // and back around it.
        collectibleValue = FlooredFloatsToInts(CheckAndAssignValue(IntsToFloats(collectibleValue)));
        bonusComplexity = FlooredFloatsToInts(CheckAndAssignValue(IntsToFloats(bonusComplexity)));
    }

    public override void TurnToFaceTarget()
    {
        targetDir = transform.forward;
        lookingAtTarget = true;
    }

    public override void FindTarget()
    {
        target = gameObject.transform;
    }

    public override GameObject Fire()
    {
        if (isFarmEnabled)
        {
            GameObject projectile = base.Fire();
            // Values are read at level - 1, so levels count from 1; a disabled farm returns null,
            // which callers must handle.
            projectile.GetComponent<FarmingCollectible>().value = collectibleValue[level - 1];
            return projectile;
        }
        else
        {
            return null;
        }
    }
}
