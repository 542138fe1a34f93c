using UnityEngine;

/// <summary>
/// Owns the one control set that every reader shares, so all of them see the same actions.
/// </summary>
public class ControlsManager : MonoBehaviour
{
    [HideInInspector] public Controls rootControls;

    // Created in Awake because the readers take it in their Start, which runs after every Awake.
    private void Awake()
    {
        rootControls = new Controls();
        rootControls.Enable();
    }
}
