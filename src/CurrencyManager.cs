/*
 * Holds the craftingMats balance used to build, upgrade and repair. Start launches a coroutine
 * that adds passiveAmmount every passiveCooldown seconds while adding is true. TryRemove spends
 * only when the balance covers the amount, and Add credits without limit. Every change refreshes
 * the UI and spawns a text glyph.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CurrencyManager : MonoBehaviour
{
    [SerializeField] private int passiveAmmount;
    [SerializeField] private float passiveCooldown;
    public int craftingMats;
    public bool adding;
    [SerializeField] private UIManager uIManager;
    [SerializeField] private Camera cam;
    [SerializeField] private GameObject drone;
    [SerializeField] private GameObject glyph;

    private void Start()
    {
        StartCoroutine(PassiveAmmountAddLoop());
    }
    private IEnumerator PassiveAmmountAddLoop()
    {
        // adding is checked before each wait. If it is false when Start runs, the loop ends at
        // once, and setting it later does not restart it.
        while(adding)
        {
            yield return new WaitForSeconds(passiveCooldown);
            craftingMats += passiveAmmount;
            uIManager.UpdateValues();
        }
    }
    
    public bool TryRemove(int amount, Transform target)
    {
        // An amount equal to the balance is allowed and leaves zero. On refusal nothing is taken,
        // and glyph 0 shows the amount needed.
        if(amount > craftingMats)
        {
            TextGlyph.InstantiateGlyph(glyph, 0, amount, drone.transform);
            return false;
        }else
        {
            craftingMats -= amount;
            uIManager.UpdateValues();
            // The spend glyph appears at the drone, whatever target is passed.
            TextGlyph.InstantiateGlyph(glyph, 2, amount, drone.transform);
            return true;
        }
    }

    public void Add(int amount, Transform target)
    {
            craftingMats += amount;
            uIManager.UpdateValues();
            // Unlike spending, the credit glyph appears at the given target.
            TextGlyph.InstantiateGlyph(glyph, 1, amount, target);
    }
}
