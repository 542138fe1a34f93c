/*
 * Extends the tower base into a turret that turns toward its target and fires projectiles. It adds
 * per-level projectile speed, explosion radius and penetration stats, and shoots only when the
 * target is inside an aim cone. Barrels fire in turn, skipping inactive ones. Each spawned
 * projectile gets its stats and a lifespan that ends it at the rim of the tower's range.
 */
using UnityEngine;

public class ProjectileTurret : PlacementFunctionality
{
    [Header("Projectile Turret")]

    public GameObject projectile;

    public float aimConeAngle;
    public float turnSpeed;
    public float inaccuracyAngle;

    [HideInInspector] public float[] projSpeed;
    [HideInInspector] public float[] explosionRadius;
    [HideInInspector] public int[] bulletPen;

    public Transform[] shootPoint;
    private int pointIndex = 0;

    [HideInInspector] public bool lookingAtTarget;

    public override void SetStats()
    {
        base.SetStats();
        foreach (Stat stat in stats)
        {
            switch (stat.type)
            {
                case StatType.ProjectileSpeed:
                    projSpeed = stat.values;
                    break;
                case StatType.ExplosionRadius:
                    explosionRadius = stat.values;
                    break;
                case StatType.BulletPen:
                    bulletPen = FlooredFloatsToInts(stat.values);
                    break;
                default:
                    break;
            }
        }
        projSpeed = CheckAndAssignValue(projSpeed);
        explosionRadius = CheckAndAssignValue(explosionRadius);
        // Same length rule as the base stats; penetration is floored to whole hits.
        bulletPen = FlooredFloatsToInts(CheckAndAssignValue(IntsToFloats(bulletPen)));
    }
    public override void FixedUpdate()
    {
        DoFireTimer();
        FindTarget();
        // Turning comes between targeting and the shot check, so lookingAtTarget reflects this
        // step.
        if (target != null)
        {
            TurnToFaceTarget();
        }
        ShootCheck();
    }
    public override void ShootCheck()
    {
        if (lookingAtTarget)
        {
            base.ShootCheck();
        }
        else if(playWhileFiring)
        {
            audioManager.StopSound(fireSoundName);           
            playingSound = false;
        }
    }

    /// <summary>
    /// Round-robin over barrels active in the hierarchy, wrapping at the end: with three barrels
    /// and index 2, the next one tried is 0.
    /// </summary>
    private void IncrementPointIndex()
    {
        do
        {
            pointIndex += 1;
            if (pointIndex >= shootPoint.Length)
            {
                pointIndex -= shootPoint.Length;
            }
        }
        while (!shootPoint[pointIndex].gameObject.activeInHierarchy);
    }

    public override GameObject Fire()
    {
        // The firing barrel's offset is read before the index is advanced, so the lifespan below
        // uses the barrel that fired.
        GameObject proj = Instantiate(projectile, shootPoint[pointIndex].position, Quaternion.LookRotation(targetDir, Vector3.up));
        Vector3 shootPointLocalPos = shootPoint[pointIndex].localPosition;
        IncrementPointIndex();
        // Spread is uniform within plus or minus half of inaccuracyAngle around the aim direction.
        proj.transform.Rotate(Vector3.up, Random.Range(-.5f, .5f) * inaccuracyAngle);
        BaseProjectile projScript = proj.GetComponent<BaseProjectile>();
        projScript.UpdateSpeed(projSpeed[(level - 1)]);    //projectileSpeed
        projScript.damage = damage[(level - 1)];           //baseDamage
        projScript.explosionRadius = explosionRadius[(level - 1)];
        projScript.pen = bulletPen[(level - 1)];

        if (!projScript.overrideLifespan)                   // unless lifespan is overwriten by BaseProjectile script
        {
            shootPointLocalPos.y = 0;

            //compare distance from cannon (local) pos to find amount of distance the Projectile would need to travel to get to the rimrange
            //divide remaining distance by projectile speed (projectile speed in units / second), to get the life of the projectile in seconds
            if (projSpeed[(level - 1)] <= 0)
            {
                // A zero or negative speed would divide by zero or give a negative time;
                // BaseProjectile raises a lifespan of 0 to 0.05 s.
                projScript.lifespan = 0;
                return proj;
            }
            // Range 10, a barrel 2 units out horizontally and speed 20 give (10 - 2) / 20 = 0.4 s.
            projScript.lifespan = (range[(level - 1)] - shootPointLocalPos.magnitude) / projSpeed[(level - 1)];
        }
        return proj;
    }

    public virtual void TurnToFaceTarget()
    {
        if (targetDir != Vector3.zero)
        {
            float right = Vector3.Dot(targetDir, transform.right);
            float forward = Vector3.Dot(targetDir, transform.forward);
            float relativeRot = 0;

            // Both vectors are unit length, so forward is the cosine of the angle to the target,
            // and the target is in the cone when that angle is at most aimConeAngle.
            lookingAtTarget = Mathf.Cos(aimConeAngle * Mathf.Deg2Rad) <= forward;

            

            if (!lookingAtTarget)
            {
                // The turret turns only when more than 5 degrees off target; otherwise relativeRot
                // stays 0.
                if(Mathf.Cos(5f * Mathf.Deg2Rad) > forward)
                {
                    // The sign of the right component picks the turn side: positive turns toward
                    // transform.right.
                    relativeRot = Mathf.Sign(right);
                }
                // turnSpeed is in full turns per second: 0.5 gives 180 degrees per second, or 3.6
                // degrees per 0.02 s step.
                rb.MoveRotation(Quaternion.Euler(Vector3.up * 360 * turnSpeed * relativeRot * Time.fixedDeltaTime + transform.rotation.eulerAngles));
            }
        }
    }

}
