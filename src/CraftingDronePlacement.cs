/*
 * Drives the drone's build, upgrade, sell and repair actions. With no placementChoice, a downward
 * sphere cast picks the placed object under the drone as the upgrade target and shows it on the
 * upgrade display. Otherwise the chosen prefab is previewed on the selection display, with a
 * hologram copy on the example display tinted by whether it can be placed. currentData,
 * currentFunctionality and currentHH cache the components of the target or choice, and ResetValues
 * clears them together. Update refreshes the UI and complexity limit each frame, then runs the
 * input actions, which spend or pay currency through CurrencyManager.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class CraftingDronePlacement : MonoBehaviour
{
    /// <summary>
    /// Prefab chosen for building; null means the drone is in upgrade mode.
    /// </summary>
    public GameObject placementChoice;
    private GameObject currentVisuals;
    private GameObject lastVisuals;
    private GameObject visualsInstance;
    private GameObject exampleVisualsInstance;
    /// <summary>
    /// Ring taken from the DroneFiring on this object; it is rescaled and shown to preview the
    /// chosen prefab's range.
    /// </summary>
    private GameObject exampleRangeRing;
    [SerializeField] private Transform upgradeDisplay;
    [SerializeField] private Transform selectionDisplay;
    [SerializeField] private Transform exampleDisplay;
    private Renderer[] exampleRends;
    [SerializeField] private Material hologramMat;
    [SerializeField] private Material hologramRedMat;
    [SerializeField] private bool advancedPlacement;
    [SerializeField] private LayerMask detectableLayers;
    [SerializeField] private LayerMask placeablesLayers;
    [SerializeField] private LayerMask placementSurfaceLayers;
    [SerializeField] private LayerMask AlwaysPlaceableLayers;
    [SerializeField] private float detectionRadius;
    /// <summary>
    /// Written by CheckCollisions each physics step; true blocks placing.
    /// </summary>
    public bool selectionColliding;
    [SerializeField] private ControlsManager controlsManager;
    private Controls controls;
    [SerializeField] private CurrencyManager currency;
    [SerializeField] private float sellAmountMultiplier;
    [SerializeField] private float repairCostMultiplier;
    [SerializeField] private UIManager uIManager;
    [SerializeField] private PlacementManager placementsManager;
    [SerializeField] private GameObject glyph;
    private GameObject objectToUpgrade;
    private Vector3 currentPlacementPoint;
    /// <summary>
    /// True only in placement mode while nothing collides. PlaceOrUpgradeSelection, SellSelection
    /// and RepairSelection read false as upgrade mode.
    /// </summary>
    private bool canPlace;
    public bool upgradingDrone;
    private PlacementData currentData;
    private PlacementFunctionality currentFunctionality;
    private HealthHandler currentHH;
    private int selectionRepairCost;
    private int selectionSellAmount;
    public bool enablePlacement = true;
    public bool enableSale = true;
    /// <summary>
    /// Running total of placed complexity, raised on place and lowered on sale; maxComplexity is
    /// rebuilt each frame as baseComplexity plus the farm bonuses.
    /// </summary>
    public int complexity;
    public int maxComplexity;
    public int bonusComplexity;
    public int baseComplexity;

    private void Start()
    {
        controls = controlsManager.rootControls;
        exampleRangeRing = GetComponent<DroneFiring>().rangeRing;
    }
    /// <summary>
    /// With reset true, or with no choice, every placement field shows "None" or zero instead of
    /// the cached data.
    /// </summary>
    private void UpdatePlacementUI(bool reset)
    {
        if(placementChoice != null && reset == false)
        {
            uIManager.UpdateText(currentFunctionality.placementName, uIManager.placementChoiceText);
            uIManager.UpdateIntValue(-1, currentData.placementCost, uIManager.placementCostText);

            uIManager.UpdateText(currentData.damageBaseValue.ToString(), uIManager.damageStatText);
            uIManager.UpdateText(currentData.fireRateBaseValue.ToString(), uIManager.fireRateStatText);
            uIManager.UpdateText(currentData.rangeBaseValue.ToString(), uIManager.rangeStatText);
            uIManager.UpdateText(currentData.bulletSpeedBaseValue.ToString(), uIManager.bulletSpeedStatText);

            uIManager.UpdateIntValue(-1, currentData.complexity, uIManager.pComplexityText);
            if(currentHH != null)
            {uIManager.UpdateIntValue(-1, currentHH.health, uIManager.pHealthText);}

        }else
        {
            uIManager.UpdateText("None", uIManager.placementChoiceText);
            uIManager.UpdateIntValue(-1, 0, uIManager.placementCostText);

            uIManager.UpdateText(0.ToString(), uIManager.damageStatText);
            uIManager.UpdateText(0.ToString(), uIManager.fireRateStatText);
            uIManager.UpdateText(0.ToString(), uIManager.rangeStatText);
            uIManager.UpdateText(0.ToString(), uIManager.bulletSpeedStatText);

            uIManager.UpdateIntValue(-1, 0, uIManager.pComplexityText);
            uIManager.UpdateIntValue(-1, 0, uIManager.pHealthText);
        }
    }
    /// <summary>
    /// When data is null, the read fails and the visuals fall back to null. The display is rebuilt
    /// only when the visuals differ from those last shown.
    /// </summary>
    private void UpdateDisplay(Transform display, PlacementData data)
    {
        try
        {
            currentVisuals = data.visuals;
        }catch
        {
            currentVisuals = null;
        }finally
        {
            if(currentVisuals != lastVisuals)
            {
                ForceDisplayChange(display, data);
            }
        }
    }
    /// <summary>
    /// Tears down the shown model, the range preview and any hologram, then builds the new ones
    /// from data. lastVisuals is updated so UpdateDisplay can skip rebuilds.
    /// </summary>
    private void ForceDisplayChange(Transform display, PlacementData data)
    {
            if(visualsInstance != null)
            {
            Destroy(visualsInstance);
            visualsInstance = null;
            if(exampleRangeRing != null)
            {
                exampleRangeRing.transform.GetChild(0).gameObject.SetActive(false);
                exampleRangeRing.transform.localScale = Vector3.one;
            }
            if(exampleVisualsInstance != null)
            {
            Destroy(exampleVisualsInstance);
            exampleVisualsInstance = null;
            exampleRends = null;
            }
            }
            if(currentVisuals != null && data != null)
            {
            visualsInstance = Instantiate(currentVisuals, display);
            // Scale is multiplied and offset added on top of the prefab's own local transform.
            visualsInstance.transform.localScale *= data.visualsScale;
            visualsInstance.transform.localPosition += data.visualsOffset;
            if(display == selectionDisplay)
            {
              if(currentFunctionality.rangeRing != null)
              {
                bool foundRange = false;
                // The ring is sized by the first Range stat's first value, e.g. values[0] = 8
                // gives scale 8. The ring is shown only when such a stat exists.
                foreach(Stat s in currentFunctionality.stats)
                {
                    if(s.type == StatType.Range)
                    {
                        exampleRangeRing.transform.localScale = Vector3.one * s.values[0];
                        foundRange = true;
                        break;
                    }
                }
                if(foundRange){exampleRangeRing.transform.GetChild(0).gameObject.SetActive(true);}
              }
              if(data.hasHolo)
              {
              exampleVisualsInstance = Instantiate(currentVisuals, exampleDisplay);
              exampleRends = exampleVisualsInstance.GetComponentsInChildren<Renderer>();
              foreach(Renderer r in exampleRends)
              {
              // The tint is fixed when the hologram is built; PreparePlacement rebuilds it
              // whenever canPlace changes, so the colour follows collisions.
              if(canPlace){r.material = hologramMat;}else{r.material = hologramRedMat;}
              }
              }
            }
            }
            lastVisuals = currentVisuals;
    }
    private void UpdateUpgradeUI(bool reset)
    {
        if(objectToUpgrade != null && reset == false)
        {
            uIManager.UpdateText(currentFunctionality.placementName, uIManager.selectionText);

            // Level is 1-based and upgradeCosts[level-1] is the price of the next level. With two
            // costs, level 1 shows costs[0], level 2 shows costs[1] and level 3 shows "MAX".
            if(currentData.upgradeCosts.Length > 0 && currentData.level - 1 < currentData.upgradeCosts.Length)
            {
                uIManager.UpdateIntValue(-1, currentData.upgradeCosts[currentData.level-1], uIManager.upgradeCostText);
            }else
            {
                uIManager.UpdateText("MAX", uIManager.upgradeCostText);
            }
            if(currentData.canRepair)
            {
                uIManager.UpdateIntValue(-1, selectionRepairCost, uIManager.RepairCostText);
            }else
            {
                uIManager.UpdateText("N/A", uIManager.RepairCostText);
            }
            uIManager.UpdateIntValue(-1, selectionSellAmount, uIManager.sellAmountText);

            uIManager.UpdateIntValue(-1, currentData.level, uIManager.levelText);
            if(currentHH != null)
            {uIManager.UpdateIntValue(-1, currentHH.health, uIManager.healthText);}

            // i drops by one per hidden stat so visible stats fill slider slots without gaps. For
            // stats [shown, hidden, shown], the third goes to slot 2 + (-1) = 1, and slots 2 and 3
            // are then cleared.
            int i = 0;
            for(int j = 0; j < currentFunctionality.stats.Length; j++)
            {
            if(currentFunctionality.stats[j].showPlayer)
            {
            uIManager.UpdateStatSlider(currentFunctionality.stats[j], currentFunctionality.level, j+i);
            }else{i--;}
            }
            for(int j = currentFunctionality.stats.Length + i; j < 4; j++)
            {
            uIManager.UpdateStatSlider(null, -1, j);
            }
        }else
        {
            uIManager.UpdateText("None", uIManager.selectionText);
            uIManager.UpdateIntValue(-1, 0, uIManager.upgradeCostText);
            uIManager.UpdateIntValue(-1, 0, uIManager.RepairCostText);
            uIManager.UpdateIntValue(-1, 0, uIManager.sellAmountText);

            uIManager.UpdateIntValue(-1, 0, uIManager.levelText);
            uIManager.UpdateIntValue(-1, 0, uIManager.healthText);

            for(int j = 0; j < uIManager.statSliders.Length; j++)
            uIManager.UpdateStatSlider(null, -1, j);
        }
    }

    private void Update()
    {

        if(controls.Drone.TogglePlacementMode.WasPerformedThisFrame())
        {
            advancedPlacement = !advancedPlacement;
        }
        if(advancedPlacement)
        {
            // Advanced mode keeps the example display aligned with the drone. Otherwise it faces
            // horizontally outward from the world's vertical axis through the origin, matching the
            // rotation Place uses.
            exampleDisplay.localRotation = Quaternion.identity;
        }else if((exampleDisplay.position - exampleDisplay.position.y * Vector3.up).magnitude > 0)
        {
            exampleDisplay.rotation = Quaternion.LookRotation(exampleDisplay.position - exampleDisplay.position.y * Vector3.up, transform.up);
        }
        if(placementChoice == null)
        {
            RaycastHit surfaceHit;
            // The cast distance equals the drone's height, so the sphere reaches down to world y =
            // 0 and only hits placeablesLayers.
            if(Physics.SphereCast(transform.position, detectionRadius, -Vector3.up, out surfaceHit, transform.position.y, placeablesLayers))
            {
                PrepareUpgrade(surfaceHit.transform.gameObject);
            }else
            {
                ResetValues();
            }
            UpdateDisplay(upgradeDisplay, currentData);
        }else
        {
            PreparePlacement(exampleDisplay.position);
        }

        // The two reset flags are opposite, so only the panel for the current mode shows live
        // values.
        UpdatePlacementUI(placementChoice == null);
        UpdateUpgradeUI(placementChoice != null);
        uIManager.HUDOverlayL.SetActive(placementChoice != null);
        uIManager.HUDOverlayR.SetActive(placementChoice == null);
        uIManager.UpdateIntValue(-1, complexity, uIManager.complexityText);
        bonusComplexity = 0;
        foreach(Farm f in FindObjectsOfType<Farm>())
        {
            // Farm levels are 1-based; each farm adds its bonus for its current level.
            bonusComplexity += f.bonusComplexity[f.level-1];
        }
        maxComplexity = bonusComplexity + baseComplexity;
        uIManager.UpdateIntValue(-1, maxComplexity, uIManager.maxComplexityText);

        // Actions are ignored while time is stopped or enablePlacement is false; selling also
        // needs enableSale.
        if(Time.timeScale != 0 && enablePlacement)
        {
        if(controls.Drone.PlaceOrUpgrade.WasPerformedThisFrame())
        {
            if(!selectionColliding)
            {
                PlaceOrUpgradeSelection();
            }else
            {
                Debug.Log("Colliding with something");
                // Placing into a collision is refused and shown with glyph 4 instead.
                TextGlyph.InstantiateGlyph(glyph, 4, 0, transform);
            }
        }
        if(controls.Drone.Sell.WasPerformedThisFrame() && enableSale)
        {
            SellSelection();
        }
        if(controls.Drone.Repair.WasPerformedThisFrame())
        {
            RepairSelection();
        }
        }
    }
    
    /// <summary>
    /// Makes inputGameObject the upgrade target and clears canPlace, so the action handlers treat
    /// the drone as being in upgrade mode.
    /// </summary>
    public void PrepareUpgrade(GameObject inputGameObject)
    {
        // Values are refreshed here only when the target changes (an upgrade recalculates the sell
        // amount itself), but the repair cost below is recalculated every frame because health can change.
        if(objectToUpgrade != inputGameObject)
        {
            ResetValues();
            objectToUpgrade = inputGameObject;
            currentData = objectToUpgrade.GetComponent<PlacementData>();
            currentFunctionality = objectToUpgrade.GetComponent<PlacementFunctionality>();
            currentHH = objectToUpgrade.GetComponent<HealthHandler>();
            // The target's own range ring stays visible while it is selected; ResetValues hides it
            // again.
            if(currentFunctionality.rangeRing != null)
            {
                currentFunctionality.rangeRing.transform.GetChild(0).gameObject.SetActive(true);
            }
            if(objectToUpgrade.layer == LayerMask.NameToLayer("Placeables"))
            CalculateSellAmmount(currentData);
        }
        if(objectToUpgrade.layer == LayerMask.NameToLayer("Placeables") && currentHH != null)
        CalculateRepairCost(currentData);
        canPlace = false;
    }
    private void PreparePlacement(Vector3 inputPoint)
    {
        // canPlace should always equal !selectionColliding. When the two are equal, the cached
        // state is stale and is rebuilt. For example, if canPlace is true and a collision starts,
        // the preview is rebuilt with the red hologram.
        if(currentData == null || currentData.gameObject != placementChoice || canPlace == selectionColliding)
        {
            ResetValues();
            currentData = placementChoice.GetComponent<PlacementData>();
            currentFunctionality = placementChoice.GetComponent<PlacementFunctionality>();
            currentHH = placementChoice.GetComponent<HealthHandler>();
            canPlace = !selectionColliding;
            currentVisuals = currentData.visuals;
            ForceDisplayChange(selectionDisplay, currentData);
        }
        currentPlacementPoint = inputPoint;
    }
    private void PlaceOrUpgradeSelection()
    {
        if(objectToUpgrade != null)
        {
            if(!canPlace)
            {
                PlacementFunctionality pf = currentFunctionality;
                PlacementData pd = currentData;
                // Upgrading needs room below maxLevel and enough currency; level 1 pays
                // upgradeCosts[0].
                if(pf.level < pf.maxLevel)
            {
                if(currency.TryRemove(pd.upgradeCosts[pf.level-1], objectToUpgrade.transform))
                {
                pf.LevelUp();
                // The sell amount is recomputed because the total it is based on now includes the
                // cost just paid.
                CalculateSellAmmount(currentData);
                UpdateUpgradeUI(false);
                ForceDisplayChange(upgradeDisplay, currentData);
                }else
                Debug.Log("Insufficient funds to upgrade.");
                }else
                {
                    Debug.Log("already max level");
                        TextGlyph.InstantiateGlyph(glyph, 5, 0, transform);
                }
            }
        }
        else if(canPlace && placementChoice != null)
        {
            if(placementChoice != null)
            {
                PlacementData pd = placementChoice.GetComponent<PlacementData>();
                // The complexity cap is checked before payment: with complexity 8, a cost of 3 and
                // a max of 10, the total of 11 is refused and shown with glyph 3.
                if(complexity + pd.complexity <= maxComplexity)
            {
                if(currency.TryRemove(pd.placementCost, placementChoice.transform))
                {
                    Place();
                    // Complexity is added only after the currency was actually taken.
                    complexity += pd.complexity;
                    UpdateUpgradeUI(false);
                    ForceDisplayChange(selectionDisplay, currentData);
                }else
                Debug.Log("Insufficient funds to place.");
            }else
            {
                    Debug.Log("Exceeding complexity.");
                    TextGlyph.InstantiateGlyph(glyph, 3, 0, transform);
            }
            }else
            {
                Debug.Log("Nothing selected.");
            }
            
        }
    }
    /// <summary>
    /// Total spent on an object: its placement cost plus the upgrades for the levels it has
    /// reached. Level 2 with cost 120 and upgrades [80, …] gives 200; null gives 0.
    /// </summary>
    private int CalculateSelectionTotal(PlacementData tp)
    {
        int finalCost = 0;
        if(tp != null)
        {
            finalCost = tp.placementCost;
            for(int i = 0; i < tp.level-1; i++)
            {
                finalCost += tp.upgradeCosts[i];
            }
        }
        return finalCost;
    }
    private void CalculateSellAmmount(PlacementData tp)
    {
        int sellAmount = CalculateSelectionTotal(tp);
        // Rounded down: a total of 200 at multiplier 0.5 sells for 100.
        selectionSellAmount = Mathf.FloorToInt(sellAmount * sellAmountMultiplier);
    }
    private void CalculateRepairCost(PlacementData tp)
    {
        HealthHandler hh = currentHH;
        int totalCost = CalculateSelectionTotal(tp);
        float missingHealthPercentage = 0;
        if(hh.maxHealth != 0){missingHealthPercentage = (float)(hh.maxHealth - hh.health)/hh.maxHealth;}
        // The missing share of health times the multiplier times the total spent, rounded up. At
        // 75/100 health, multiplier 0.5 and total 200, this gives 0.25 × 0.5 × 200 = 25. A
        // maxHealth of 0 costs nothing.
        selectionRepairCost = Mathf.CeilToInt(missingHealthPercentage * repairCostMultiplier * totalCost);
    }
    private void SellSelection()
    {
        if(objectToUpgrade != null && !canPlace)
        {
            PlacementData pd = currentData;
            // Only objects on the Placeables layer can be sold.
            if(objectToUpgrade.layer != LayerMask.NameToLayer("Placeables")){return;}
            // Complexity is given back only once the sale goes ahead.
            complexity -= pd.complexity;
            CalculateSellAmmount(pd);
            currency.Add(selectionSellAmount, objectToUpgrade.transform);
            Destroy(objectToUpgrade);
            ResetValues();
            UpdateUpgradeUI(false);
            // currentData is null after ResetValues, so this clears the upgrade display.
            UpdateDisplay(upgradeDisplay, currentData);
        }
    }
    private void RepairSelection()
    {
        if(objectToUpgrade != null && !canPlace)
        {
            if(currentHH != null)
            {
            PlacementData pd = currentData;
            HealthHandler hh = currentHH;
            if(objectToUpgrade.layer != LayerMask.NameToLayer("Placeables") || !pd.canRepair)
            {
                Debug.Log("Cant repair that.");
                return;
            }
            if(hh.health < hh.maxHealth)
            {
                // The cost is recomputed just before charging, so it matches the current health.
                CalculateRepairCost(pd);
                if(currency.TryRemove(selectionRepairCost, objectToUpgrade.transform))
                {
                hh.AddHealth(9999);
                UpdateUpgradeUI(false);
                }else
                Debug.Log("Insufficient funds to repair.");
            }else
            {
                Debug.Log("Already max health.");
            }
            }
        }
    }
    private void ResetValues()
    {
        if(currentFunctionality != null && currentFunctionality.rangeRing != null)
        {
            // Hides the previous target's range ring before its reference is dropped; otherwise it
            // would stay visible.
            currentFunctionality.rangeRing.transform.GetChild(0).gameObject.SetActive(false);
        }
        currentData = null;
        currentFunctionality = null;
        currentHH = null;
        objectToUpgrade = null;
        canPlace = false;
        selectionSellAmount = 0;
        selectionRepairCost = 0;
    }
    private void Place()
    {
        Quaternion foundRotation;
        if(advancedPlacement)
        {
            foundRotation = transform.rotation;
        }else
        {
            // Faces outward from the world's vertical axis, as the example display does in
            // non-advanced mode.
            foundRotation = Quaternion.LookRotation(currentPlacementPoint - currentPlacementPoint.y * Vector3.up, transform.up);
        }
        GameObject placed = Instantiate(placementChoice, currentPlacementPoint, foundRotation);
        // The new copy's components are activated here; the chosen prefab itself stays as is.
        placed.GetComponent<ComponentActivation>().ActivateComponents();
        if(placed.layer == LayerMask.NameToLayer("Placeables")){
        placed.GetComponent<PlacementFunctionality>().UpdateRangeRingSize();
        }
    }
}
