using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Loads a scene as the start does, then plays the host's typed commands against it.
/// </summary>
public abstract class GameTest
{
    private static readonly string[] heldControls = { "<Keyboard>/w", "<Keyboard>/d", "<Keyboard>/equals", "<Mouse>/leftButton",
        "<Gamepad>/rightStick" };

    protected GameTest(string scene = "MainScene")
    {
        foreach (string control in heldControls)
        {
            InputSystem.ReleaseControl(control);
        }
        PlayerPrefs.SetInt("kioskMode", 0);
        Scenes.Load(scene);
        PlayerLoop.RunFrame();
    }

    protected static void Play(params string[] lines)
    {
        foreach (string line in lines)
        {
            Program.Run(line);
        }
    }

    protected static T Find<T>() where T : Object
    {
        return Object.FindObjectOfType<T>();
    }

    protected static GameObject Named(string name)
    {
        return GameObject.Find(name);
    }

    protected static CraftingDronePlacement Drone
    {
        get { return Find<CraftingDronePlacement>(); }
    }

    protected static int Materials
    {
        get { return Find<CurrencyManager>().craftingMats; }
    }

    protected static string Text(string name)
    {
        return Named(name).GetComponent<TMPro.TextMeshProUGUI>().text;
    }

    /// <summary>
    /// Picks a category and a tower with the number keys, places it below the drone and cancels
    /// the choice, so the drone then has the placed tower selected.
    /// </summary>
    protected static GameObject Place(int category, int choice, string name)
    {
        Play("tap <Keyboard>/" + category, "tap <Keyboard>/" + choice, "tap <Keyboard>/space", "tap <Keyboard>/tab");
        return Named(name + "(Clone)");
    }

    /// <summary>
    /// Holds an enemy still at a spot, as a target.
    /// </summary>
    protected static HealthHandler Dummy(string name, float x, float z)
    {
        GameObject enemy = Named(name);
        enemy.transform.position = new Vector3(x, 0, z);
        enemy.GetComponent<SimpleEnemyMovement>().moving = false;
        return enemy.GetComponent<HealthHandler>();
    }
}
