/*
 * Area effect that adds pulseHealthChangeAmmount to each HealthHandler inside a sphere on each
 * pulse, a negative amount damaging and a positive one healing. Pulses run once on Start, every
 * pulsePeriod, or when called from outside, and each spawns a visual effect. A positive lifeSpan
 * destroys the aura's whole root object.
 */
using System.Collections;
using UnityEngine;

public class HealthAugmentAura : MonoBehaviour
{
    public int pulseHealthChangeAmmount;
    public bool constantDamage;
    [SerializeField] float lifeSpan;
    [SerializeField] bool loopFromStart;
    [SerializeField] bool pulseOnStart;
    [SerializeField] float pulsePeriod;
    public LayerMask hittableLayers;
    [SerializeField] GameObject pulseEffect;
    [SerializeField] bool scaleFX;
    [SerializeField] float fXSize;

    void Start()
    {
        if (lifeSpan > 0)
        {
            StartCoroutine(DoLifespan());
        }

        if (pulseOnStart)
        {
            DoPulse();
        }

        if (loopFromStart)
        {
            StartCoroutine(PulseLoop());
        }
    }

    IEnumerator PulseLoop()
    {
        while (true)
        {
            yield return new WaitForSeconds(pulsePeriod);
            DoPulse();
        }
    }

    public void DoPulse()
    {
        // The radius is the aura's world x scale, so a lossy x scale of 3 reaches colliders within
        // 3 units.
        Collider[] colliders = Physics.OverlapSphere(transform.position, transform.lossyScale.x, hittableLayers);
        if (colliders != null && colliders.Length > 0)
        {
            foreach (Collider collider in colliders)
            {
                // Colliders under the aura's own root are skipped, so its owner is never affected.
                if (collider.transform.root != transform.root && collider.TryGetComponent<HealthHandler>(out HealthHandler healthHandler))
                {
                    healthHandler.AddHealth(pulseHealthChangeAmmount);
                }
            }
        }
        GameObject newEffect = Instantiate(pulseEffect, transform.position, Quaternion.identity);
        if (scaleFX)
        {
            // An fXSize of zero or below makes the effect match the aura's radius.
            if (fXSize <= 0)
            {
                newEffect.transform.localScale = Vector3.one * transform.lossyScale.x;
            }
            else
            {
                newEffect.transform.localScale = Vector3.one * fXSize;
            }
        }
    }

    IEnumerator DoLifespan()
    {
        yield return new WaitForSeconds(lifeSpan);
        Destroy(transform.root.gameObject);
    }
}
