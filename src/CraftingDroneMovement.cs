/*
 * Moves the drone's CharacterController across the horizontal plane from the Movement input. Each
 * frame Update runs four steps in order: it turns the input into a direction no longer than 1,
 * moves speed toward maxSpeed scaled by that length, eases the travel direction toward the input,
 * then moves by direction × speed × deltaTime.
 */
using UnityEngine;

public class CraftingDroneMovement : MonoBehaviour
{
    [SerializeField] private float maxSpeed;
    [SerializeField] private float accel;
    [SerializeField] private float deccel;
    [SerializeField] private float snappiness;
    private float speed;
    private float targetSpeed;
    [HideInInspector] public Vector3 inputMoveDir;
    [HideInInspector] public Vector3 moveDir;
    private CharacterController controller;
    private Controls controls;
    [SerializeField] private ControlsManager controlsManager;
    public bool isPaused;
    private void Start()
    {
        controller = GetComponent<CharacterController>();
        controls = controlsManager.rootControls;
    }
    private void Update()
    {
        Inputs();
        Acceleration();
        AdjustMoveDir();
        controller.Move(moveDir * speed * Time.deltaTime);
    }
    private void Inputs()
    {
        Vector2 moveInputs = controls.Drone.Movement.ReadValue<Vector2>();
        inputMoveDir = moveInputs.x * Vector3.right + moveInputs.y * Vector3.forward;
        // A diagonal (1,1) has length about 1.414 and is normalized, so diagonals are not faster;
        // partial stick input below 1 is kept as is.
        if(inputMoveDir.magnitude > 1){inputMoveDir = inputMoveDir.normalized;}
    }
    private void Acceleration()
    {
        // Half stick gives half of maxSpeed; no input gives a target of 0, so the drone slows by
        // deccel.
        targetSpeed = maxSpeed * inputMoveDir.magnitude;
        if(speed < targetSpeed)
        {
            // The clamp stops overshoot: speed 4, target 5, accel 20 over 0.1 s would give 6 and
            // is held at 5.
            speed = Mathf.Clamp(speed + accel*Time.deltaTime, speed, targetSpeed);
            return;
        }
        if(speed > targetSpeed)
        {
            speed = Mathf.Clamp(speed - deccel*Time.deltaTime, targetSpeed, speed);
            return;
        }
    }
    private void AdjustMoveDir()
    {
        // With no input, moveDir keeps its value, so the drone slows along its last heading.
        // Lerping between opposite directions shortens moveDir, which also scales down the actual
        // movement for a moment.
        if(inputMoveDir != Vector3.zero)
        {
            moveDir = Vector3.Lerp(moveDir, inputMoveDir.normalized, Time.deltaTime * snappiness);
        }
    }
}
