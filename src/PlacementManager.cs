/*
 * Runs a two-step build menu from four directional inputs. The first press picks a category,
 * recolours the note and sets its title. The second press picks one prefab from that category,
 * shows its description and hands it to the crafting drone as the placement choice. depth records
 * which step the menu is on, and cancel returns everything to the start with no choice.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlacementManager : MonoBehaviour
{
    public GameObject[] projectileChoices;
    public GameObject[] areaChoices;
    public GameObject[] structureChoices;
    public GameObject[] utilityChoices;

    [SerializeField] private GameObject[] categories;
    [SerializeField] private GameObject[] currentSelectionIcons;
    [SerializeField] private RawImage postItNote;
    private GameObject[] currentChoices;

    private int depth = 0;
    private GameObject choice;

    [SerializeField] private CraftingDronePlacement dronePlacement;

    private Controls controls;
    [SerializeField] private ControlsManager controlsManager;

    [SerializeField] private UIManager uIManager;

    private void Start()
    {
        controls = controlsManager.rootControls;
    }
    void Update()
    {
        // The else-if chain handles at most one direction per frame; cancel is checked separately,
        // so it can fire in the same frame.
        if (controls.Drone.SelectionLeft.WasPerformedThisFrame())
        {
            UpdateChoice(0);
        }
        else if (controls.Drone.SelectionUp.WasPerformedThisFrame())
        {
            UpdateChoice(1);
        }
        else if (controls.Drone.SelectionRight.WasPerformedThisFrame())
        {
            UpdateChoice(2);
        }
        else if (controls.Drone.SelectionDown.WasPerformedThisFrame())
        {
            UpdateChoice(3);
        }
        if (controls.Drone.CancelSelection.WasPerformedThisFrame())
        {
            ResetChoice();
        }
    }
    private void UpdateChoice(int index)
    {
        if(depth == 0)
        {
            // categories[0] is the idle icon set, so the four directions map to entries 1 to 4.
            UpdateIcons(index + 1);
            switch (index)
            {
                case 0:
                    postItNote.color = new Color32(255, 160, 225, 255);
                    uIManager.UpdateText("Direct Attack:", uIManager.postItNoteTitleText);
                    currentChoices = projectileChoices;
                    break;
                case 1:
                    postItNote.color = new Color32(155, 198, 226, 255);
                    uIManager.UpdateText("Area Of Effect:", uIManager.postItNoteTitleText);
                    currentChoices = areaChoices;
                    break;
                case 2:
                    postItNote.color = new Color32(255, 188, 105, 255);
                    uIManager.UpdateText("Structure:", uIManager.postItNoteTitleText);
                    currentChoices = structureChoices;
                    break;
                case 3:
                    postItNote.color = new Color32(152, 234, 140, 255);
                    uIManager.UpdateText("Utility:", uIManager.postItNoteTitleText);
                    currentChoices = utilityChoices;
                    break;
                default:
                    break;
            }
            // After this, further presses select items and can replace the choice without
            // cancelling.
            depth = 1;
            return;
        }

        // Each category array is indexed 0 left, 1 up, 2 right, 3 down.
        choice = currentChoices[index];

        // Description strings use # as a line-break marker.
        uIManager.UpdateText(choice.GetComponent<PlacementData>().description.Replace("#", "\n"), uIManager.placementDescriptionText);

        UpdateDrone();
        foreach(GameObject cat in currentSelectionIcons)
        {
            cat.SetActive(false);
        }
        currentSelectionIcons[index].SetActive(true);
    }
    private void UpdateIcons(int index)
    {
        foreach (GameObject category in categories)
        {
            category.SetActive(false);
        }

        categories[index].SetActive(true);
    }
    public void ResetChoice()
    {
        // Cancelling also takes the drone out of upgrade mode.
        dronePlacement.upgradingDrone = false;

        depth = 0;
        choice = null;
        UpdateDrone();

        uIManager.UpdateText(" ", uIManager.postItNoteTitleText);
        uIManager.UpdateText(uIManager.defaultPlacementDescriptionDesc.Replace("#", "\n"), uIManager.placementDescriptionText);
        foreach (GameObject cat in currentSelectionIcons)
        {
            cat.SetActive(false);
        }
        // Restores the idle icon set.
        UpdateIcons(0);
        postItNote.color = new Color32(255, 241, 119, 255);
    }

    private void UpdateDrone()
    {
        dronePlacement.placementChoice = choice;
    }
}
