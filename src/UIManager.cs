using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Writes the HUD: the running materials and base health, the placement and selection panels, and
/// the stat sliders.
/// </summary>
public class UIManager : MonoBehaviour
{
    public Slider[] statSliders;
    [SerializeField] private TextMeshProUGUI[] statSliderNames;
    public GameObject HUDOverlayL;
    public GameObject HUDOverlayR;
    public bool isGameConcluded;
    public string defaultPlacementDescriptionDesc;

    [SerializeField] private CurrencyManager currency;
    [SerializeField] private HealthHandler baseHealth;
    [SerializeField] private TextMeshProUGUI craftingMatsText;
    [SerializeField] private TextMeshProUGUI baseHealthText;

    [Header("Placement")]
    public TextMeshProUGUI placementChoiceText;
    public TextMeshProUGUI placementCostText;
    public TextMeshProUGUI damageStatText;
    public TextMeshProUGUI fireRateStatText;
    public TextMeshProUGUI rangeStatText;
    public TextMeshProUGUI bulletSpeedStatText;
    public TextMeshProUGUI pComplexityText;
    public TextMeshProUGUI pHealthText;
    public TextMeshProUGUI postItNoteTitleText;
    public TextMeshProUGUI placementDescriptionText;

    [Header("Selection")]
    public TextMeshProUGUI selectionText;
    public TextMeshProUGUI upgradeCostText;
    public TextMeshProUGUI RepairCostText;
    public TextMeshProUGUI sellAmountText;
    public TextMeshProUGUI levelText;
    public TextMeshProUGUI healthText;
    public TextMeshProUGUI complexityText;
    public TextMeshProUGUI maxComplexityText;

    private void Start()
    {
        UpdateValues();
    }

    public void UpdateValues()
    {
        UpdateIntValue(-1, currency.craftingMats, craftingMatsText);
        UpdateIntValue(-1, baseHealth.health, baseHealthText);
    }

    public void UpdateText(string value, TextMeshProUGUI text)
    {
        text.text = value;
    }

    /// <summary>
    /// The callers pass -1 as the old value: none is known, so the text is always written.
    /// </summary>
    public void UpdateIntValue(int oldValue, int value, TextMeshProUGUI text)
    {
        text.text = value.ToString();
    }

    /// <summary>
    /// Shows the stat's value at a 1-based level against its highest value; a null stat hides the
    /// slider.
    /// </summary>
    public void UpdateStatSlider(Stat stat, int level, int index)
    {
        statSliders[index].gameObject.SetActive(stat != null);
        if (stat == null)
        {
            return;
        }
        float highest = 0f;
        foreach (float v in stat.values)
        {
            highest = Mathf.Max(highest, v);
        }
        float value = level - 1 < stat.values.Length ? stat.values[level - 1] : 0f;
        statSliders[index].value = highest > 0 ? value / highest : 0f;
        statSliderNames[index].text = stat.name;
    }
}
