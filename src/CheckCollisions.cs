/*
 * Tells the parent CraftingDronePlacement whether the placement preview overlaps anything. Each
 * fixed step FixedUpdate clears selectionColliding, and OnTriggerStay coroutines set it again
 * after waiting for the physics step, so the flag stays true only while an overlap continues. When
 * the chosen prefab changes, the collider copies held here are destroyed. A prefab on the
 * Placeables layer then has its colliders copied onto this object, so the overlap area follows
 * that prefab's shape.
 */
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public class CheckCollisions : MonoBehaviour
{
    private List<Collider> detectedCols = new List<Collider>();
    /// <summary>
    /// Collider copies added to this object; they belong to this script and are destroyed when the
    /// placement choice changes.
    /// </summary>
    private Collider[] borrowedCols;
    private CraftingDronePlacement placement;
    /// <summary>
    /// Previous step's choice; comparing against it limits the collider rebuild to the step where
    /// the choice actually changes.
    /// </summary>
    private GameObject lastPlacementChoice;

    private void Start()
    {
        placement = GetComponentInParent<CraftingDronePlacement>();
    }
    /// <summary>
    /// Runs as a coroutine so that the set happens after the wait, following the FixedUpdate that
    /// cleared the flag.
    /// </summary>
    private IEnumerator OnTriggerStay(Collider other)
    {
        yield return new WaitForFixedUpdate();
        placement.selectionColliding = true;
    }
    private void FixedUpdate()
    {
        placement.selectionColliding = false;
        if(placement.placementChoice != lastPlacementChoice)
        {
            if(borrowedCols != null && borrowedCols.Length > 0)
            {
                foreach(Collider col in borrowedCols)
                {
                    Destroy(col);
                }
            }
            // A null choice or one off the Placeables layer gets no copied colliders, and the
            // collision flag is forced off.
            if(placement.placementChoice != null && placement.placementChoice.layer == LayerMask.NameToLayer("Placeables"))
            {
                Collider[] otherCollider = placement.placementChoice.GetComponents<Collider>();
                if(otherCollider != null && otherCollider.Length > 0)
                {
                    borrowedCols = new Collider[otherCollider.Length];
                    for(int i = 0; i < otherCollider.Length; i++)
                    {
                        borrowedCols[i] = CopyCol(otherCollider[i], gameObject);
                    }
                }
            }else
            {
                borrowedCols = null;
                placement.selectionColliding = false;
            }
        }
        lastPlacementChoice = placement.placementChoice;
    }

    /// <summary>
    /// Adds a component of the same runtime type as original (a BoxCollider gives a BoxCollider).
    /// It then copies every writable public and non-public instance property, skipping any whose
    /// get or set throws, and then every instance field. It returns the new component on
    /// destination.
    /// </summary>
    private Collider CopyCol(Collider original, GameObject destination)
    {
        System.Type type = original.GetType();
        Collider copy = destination.AddComponent(type) as Collider;
        BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
        PropertyInfo[] pinfos = type.GetProperties(flags);
        foreach (var pinfo in pinfos) {
            if (pinfo.CanWrite) {
                try {
                    pinfo.SetValue(copy, pinfo.GetValue(original, null), null);
                }
                catch 
                { }
            }
        }
        FieldInfo[] finfos = type.GetFields(flags);
        foreach (var finfo in finfos) {
            finfo.SetValue(copy, finfo.GetValue(original));
        }
        return copy;
    }
}
