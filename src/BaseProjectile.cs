/*
 * Moves a projectile each physics step at a fixed velocity and fades its body and trail colours
 * along a gradient over its lifespan. It is destroyed when its time runs out or its penetration
 * count drops below zero. Hits arrive two ways: trigger contacts filtered by the collision mask,
 * and a raycast back along the stretch covered since the previous step. Both routes go through
 * DoDeath, which damages each object at most once and spends one penetration per hit. Spawners set
 * damage, pen, explosionRadius and speed after instantiating.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BaseProjectile : MonoBehaviour
{
    [SerializeField] private Renderer rend;
    [SerializeField] private Gradient colorOverLifetime;
    private TrailRenderer tr;

    [HideInInspector] public int damage;
    [HideInInspector] public int pen;
    private Vector3 Velocity;
    private Vector3 LastPos;
    private Rigidbody rb;
    /// <summary>
    /// Objects already damaged; a second contact with the same object, such as trigger then
    /// raycast, deals no damage and spends no penetration.
    /// </summary>
    private List<GameObject> blacklist = new List<GameObject>();

    [HideInInspector] public Coroutine doLifespanInstance = null;

    [SerializeField] private LayerMask collisionMask;

    public float lifespan;
    public bool contactDamage = true;
    public bool overrideLifespan;

    [HideInInspector] public bool dead = false;

    [SerializeField] private GameObject damageExplosion;
    [HideInInspector] public float explosionRadius;

    public virtual void Start()
    {
        tr = rend.GetComponent<TrailRenderer>();

        rb = GetComponent<Rigidbody>();
        doLifespanInstance = StartCoroutine(DoLifespan());
        LastPos = transform.position;
    }

    IEnumerator DoLifespan()
    {
        // Clamping keeps the divisor below positive, so a lifespan of 0 still gives a projectile
        // that lives 0.05 s.
        if(lifespan < .05f)
        {
            lifespan = .05f;    //made .05 to fix bug with player crossbow not killing projectiles
        }
        float lifeTimer = 0;
        while(lifeTimer < 1)
        {
            yield return null;
            // lifeTimer is normalised lifetime from 0 to 1: with lifespan 2 s and a 0.02 s frame
            // it gains 0.01 per frame, sweeping the gradient from start to end.
            lifeTimer += Time.deltaTime / lifespan;
            rend.material.SetColor("_Color", colorOverLifetime.Evaluate(lifeTimer));
            rend.material.SetColor("_EmissionColor", colorOverLifetime.Evaluate(lifeTimer));
            tr.material.SetColor("_Color", colorOverLifetime.Evaluate(lifeTimer));
            tr.material.SetColor("_EmissionColor", colorOverLifetime.Evaluate(lifeTimer));
        }
        doLifespanInstance = null;
        // Forcing pen to -1 makes the pen < 0 check in DoDeath destroy the projectile; the null
        // source means no damage is dealt.
        pen = -1;
        DoDeath(null);
    }
    public void UpdateSpeed(float speed)
    {
        // Velocity is rebuilt from the current forward axis, so it follows only rotations made
        // before this call.
        Velocity = transform.forward * speed;
    }
    public void UpdateDirection(Vector3 direction)
    {
        transform.rotation = Quaternion.LookRotation(direction.normalized, Vector3.up);
        UpdateSpeed(Velocity.magnitude);
    }
    public void UpdateVelocity(float speed, Vector3 direction)
    {
        UpdateSpeed(speed);
        UpdateDirection(direction);
    }
    private void OnTriggerEnter(Collider other)
    {
        // Layer N passes when bit N of the mask is set, e.g. layer 8 needs mask bit 256.
        if((collisionMask.value & (1 << other.gameObject.layer)) > 0)
        {
            DoDeath(other.transform);
        }
    }
    public virtual void DoDeath(Transform source)
    {
        if (!dead)
        {
            if (source != null && contactDamage && !blacklist.Contains(source.gameObject))
            {
                DamageHandler.Damage(source.gameObject, damage);
                blacklist.Add(source.gameObject);
                pen--;
            }
            DamageFX();
            // With pen 1, the first hit leaves 0 and the projectile survives; the second leaves -1
            // and it is destroyed.
            if (pen < 0)
            {
                //merciful retribution, will now let projectile kill itself if it did not reach contact with an enemy
                Die();
            }
        }
    }
    public void DamageFX()
    {
        //damage visual, if it has an AOE
        if (damageExplosion != null)
        {
            GameObject explosionVisual = Instantiate(damageExplosion, this.transform.position, Quaternion.identity);
            HealthAugmentAura aura;
            if (explosionVisual.TryGetComponent(out aura))
            {
                explosionVisual.transform.localScale = Vector3.one * explosionRadius;
                if (!aura.constantDamage)
                {
                    // Pulsing auras take the projectile's damage as a negative health change;
                    // constant-damage auras keep their own amount.
                    aura.pulseHealthChangeAmmount = -damage;
                }
                aura.hittableLayers = collisionMask;
                pen--;
            }
        }
    }
    public void Die()
    {
        // Setting dead first blocks further DoDeath calls before Destroy takes effect at the end
        // of the frame.
        dead = true;
        if (doLifespanInstance != null)
        {
            StopCoroutine(doLifespanInstance);
            doLifespanInstance = null;
        }

        Destroy(this.gameObject);
    }
    public virtual void FixedUpdate()
    {
        rb.MovePosition(this.transform.position + Time.fixedDeltaTime * Velocity);

        Vector3 distanceFromLastPos = LastPos - transform.position;

        // The ray runs from the current position back toward LastPos, so colliders passed between
        // steps are still hit.
        if (Physics.Raycast(transform.position, distanceFromLastPos.normalized, out RaycastHit raycastHit, distanceFromLastPos.magnitude, collisionMask))
        {
            DoDeath(raycastHit.transform);
        }
        LastPos = transform.position;
    }

}
