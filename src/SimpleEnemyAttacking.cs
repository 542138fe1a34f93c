/*
 * Enemy attack behaviour. When an attackable object with health enters the trigger, movement
 * stops. The enemy then either damages it once and destroys itself, or hits it every cooldown
 * until the target dies or leaves or the enemy dies, and then moves again.
 */
using System.Collections;
using UnityEngine;

public class SimpleEnemyAttacking : MonoBehaviour
{
    [SerializeField] LayerMask attackableLayers;
    [SerializeField] bool selfDestructive;
    [SerializeField] int damage;
    [SerializeField] float attackCooldown;
    [HideInInspector] public SimpleEnemyMovement movement;
    HealthHandler healthH;
    bool attacking = false;
    Coroutine attCoroutine;
    GameObject attackTarget;

    void Start()
    {
        movement = GetComponent<SimpleEnemyMovement>();
        healthH = GetComponent<HealthHandler>();
    }

    void OnTriggerEnter(Collider other)
    {
        // The mask test passes only if the other object's layer bit is already set in
        // attackableLayers; layer 8 needs bit 1 << 8.
        if (attackableLayers == (attackableLayers | 1 << other.gameObject.layer) && !attacking && !healthH.dead)
        {
            if (other.TryGetComponent<HealthHandler>(out HealthHandler otherHealthHandler))
            {
                BeginAttack(other.gameObject, otherHealthHandler);
            }
        }
    }

    public void BeginAttack(GameObject other, HealthHandler hh)
    {
        attacking = true;
        attackTarget = other;
        movement.moving = false;

        if (selfDestructive)
        {
            DamageHandler.Damage(other, damage);
            // The self-destructing enemy is destroyed without its own death routine, so it reduces
            // the kill count here.
            healthH.ReduceKillCount();
            Destroy(gameObject);
        }
        else
        {
            if (attCoroutine != null)
            {
                StopCoroutine(attCoroutine);
            }

            attCoroutine = StartCoroutine(AttackLoop(hh));
        }
    }

    void OnTriggerExit(Collider other)
    {
        // Only the target being attacked leaving ends the attack.
        if (attackableLayers == (attackableLayers | 1 << other.gameObject.layer) && attacking && other.gameObject == attackTarget)
        {
            StopAttacking();
        }
    }

    public void StopAttacking()
    {
        attacking = false;
        movement.moving = true;

        if (attCoroutine != null)
        {
            StopCoroutine(attCoroutine);
            attCoroutine = null;
        }
    }

    IEnumerator AttackLoop(HealthHandler targetHH)
    {
        // Starting the timer at the cooldown makes the first hit land at once.
        float timer = attackCooldown;
        while (targetHH != null && !targetHH.dead && !healthH.dead && attacking)
        {
            if (timer < attackCooldown)
            {
                yield return null;
                timer += Time.deltaTime;
            }
            else
            {
                DamageHandler.Damage(targetHH.gameObject, damage);
                // Subtracting the cooldown keeps leftover time, so hits keep a steady rhythm
                // despite uneven frame lengths.
                timer -= attackCooldown;
            }
        }

        attacking = false;
        movement.moving = true;
        attCoroutine = null;
    }
}
