/*
 * Adds amount to the HealthHandler on the same GameObject every 1/frequency seconds while active
 * is true.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HealthChangeOverTime : MonoBehaviour
{
    [SerializeField] private int amount;
    [SerializeField] private float frequency;
    [SerializeField] private bool FX;
    public bool active = true;

    HealthHandler hh;
    // Start is called before the first frame update
    void Start()
    {
        if (!TryGetComponent(out hh))
        {
            // Without a HealthHandler, the component removes itself and never starts the loop.
            Destroy(this);
            return;
        }
        StartCoroutine(Loop());
    }



    IEnumerator Loop()
    {
        while (active)
        {
            // With a frequency of 2, the loop waits 0.5 seconds between changes.
            yield return new WaitForSeconds(1f/frequency);
            // Clearing active during the wait skips the pending change.
            if (!active)
            {
                break;
            }
            if (FX)
            {
                hh.AddHealth(amount);
            }
            else
            {
                hh.AddHealthNoFX(amount);
            }
            
        }
    }
}
