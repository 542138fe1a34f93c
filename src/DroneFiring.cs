/*
 * Aiming for the player's drone, built on the projectile turret. Each aim update reads the active
 * control scheme and shows the keyboard or gamepad prompt icons while hiding the other set. It
 * then turns the drone toward the aim direction, or with no aim input, slerps it toward the
 * movement direction. FindTarget always sets the target to the drone itself.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class DroneFiring : ProjectileTurret
{
    [Header("Drone Firing")]
    Controls controls;
    /// <summary>
    /// controls comes from this manager's rootControls in Start, so that value must exist by then.
    /// </summary>
    [SerializeField] ControlsManager controlsManager;
    PlayerInput playerInput;
    CraftingDroneMovement movement;
    [SerializeField] float lookSlerp;
    [SerializeField] float deadzone = 0.1f;

    [Header("Icons")]
    [SerializeField] GameObject dPadIcon;
    [SerializeField] GameObject aToPlace;
    [SerializeField] GameObject bToBack;
    [SerializeField] GameObject startToPause;
    [SerializeField] GameObject aToUpgrade;
    [SerializeField] GameObject xToRepair;
    [SerializeField] GameObject yToSell;

    [SerializeField] GameObject numbersIcon;
    [SerializeField] GameObject spaceToPlace;
    [SerializeField] GameObject tabToBack;
    [SerializeField] GameObject escToPause;
    [SerializeField] GameObject spaceToUpgrade;
    [SerializeField] GameObject shiftToRepair;
    [SerializeField] GameObject ctrlToSell;

    public void Awake()
    {
        // PlayerInput is cached in Awake so TurnToFaceTarget can compare its currentControlScheme.
        playerInput = GetComponent<PlayerInput>();
    }

    public override void Start()
    {
        base.Start();
        controls = controlsManager.rootControls;
        movement = GetComponent<CraftingDroneMovement>();
        UpdateRangeRingSize();
    }

    public override void TurnToFaceTarget()
    {
        if (playerInput.currentControlScheme.Equals(controls.KeyboardandMouseScheme.name))
        {
            Cursor.visible = true;

            numbersIcon.SetActive(true);
            spaceToPlace.SetActive(true);
            tabToBack.SetActive(true);
            escToPause.SetActive(true);
            spaceToUpgrade.SetActive(true);
            shiftToRepair.SetActive(true);
            ctrlToSell.SetActive(true);

            dPadIcon.SetActive(false);
            aToPlace.SetActive(false);
            bToBack.SetActive(false);
            startToPause.SetActive(false);
            aToUpgrade.SetActive(false);
            xToRepair.SetActive(false);
            yToSell.SetActive(false);

            // The drone's height is given as the screen point's z, the distance from the camera
            // used by ScreenToWorldPoint; the result is flattened to a horizontal unit direction.
            Vector3 mouseWorldPos = Camera.main.ScreenToWorldPoint((Vector3)controls.Drone.MousePos.ReadValue<Vector2>() + Vector3.forward * transform.position.y);

            targetDir = mouseWorldPos - transform.position;
            targetDir.y = 0f;
            targetDir = targetDir.normalized;

            // With the mouse the drone turns toward the cursor every update, but counts as aiming
            // only while the click action is held.
            lookingAtTarget = controls.Drone.Clicking.IsPressed();
        }
        else
        {
            Cursor.visible = false;

            dPadIcon.SetActive(true);
            aToPlace.SetActive(true);
            bToBack.SetActive(true);
            startToPause.SetActive(true);
            aToUpgrade.SetActive(true);
            xToRepair.SetActive(true);
            yToSell.SetActive(true);

            numbersIcon.SetActive(false);
            spaceToPlace.SetActive(false);
            tabToBack.SetActive(false);
            escToPause.SetActive(false);
            spaceToUpgrade.SetActive(false);
            shiftToRepair.SetActive(false);
            ctrlToSell.SetActive(false);

            // Stick x maps to world x and stick y to world z, so stick (0, 1) gives
            // Vector3.forward; any non-zero stick value counts as aiming.
            targetDir = controls.Drone.GamepadAim.ReadValue<Vector2>().x * Vector3.right + controls.Drone.GamepadAim.ReadValue<Vector2>().y * Vector3.forward;
            lookingAtTarget = targetDir.magnitude > 0;
            targetDir = targetDir.normalized;
        }

        // An aim direction wins; without one the drone follows its movement only when movement
        // input reaches deadzone, slerping by lookSlerp per fixed step.
        if (targetDir != Vector3.zero)
        {
            transform.rotation = Quaternion.LookRotation(targetDir.normalized, Vector3.up);
        }
        else if (movement.inputMoveDir.magnitude >= deadzone)
        {
            transform.rotation = Quaternion.LookRotation(Vector3.Slerp(transform.forward, movement.moveDir.normalized, lookSlerp * Time.fixedDeltaTime), Vector3.up);
        }
    }

    public override void FindTarget()
    {
        target = gameObject.transform;
    }
}
