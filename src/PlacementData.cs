/*
 * Inspector data for a placeable item: cost, complexity, base stat values, upgrade costs and
 * preview visuals, plus its current level, which starts at 0.
 */
using UnityEngine;

public class PlacementData : MonoBehaviour
{
    public bool hasHolo = true;
    public string description;
    public int placementCost;
    public int complexity;
    public float damageBaseValue;
    public float fireRateBaseValue;
    public float rangeBaseValue;
    public float bulletSpeedBaseValue;
    public bool canRepair = true;
    public int[] upgradeCosts;
    public GameObject visuals;
    public float visualsScale;
    public Vector3 visualsOffset;
    [HideInInspector] public int level = 0;
}
