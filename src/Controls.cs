using UnityEngine.InputSystem;

/// <summary>
/// The game's input actions and control schemes, as Unity generates them from the input-actions
/// asset.
/// </summary>
public class Controls
{
    public readonly DroneActions Drone = new DroneActions();
    public readonly InputControlScheme KeyboardandMouseScheme =
        new InputControlScheme("Keyboard and Mouse", "<Keyboard>", "<Mouse>");
    public readonly InputControlScheme GamepadScheme =
        new InputControlScheme("Gamepad", "<Gamepad>");

    public void Enable()
    {
        Drone.Enable();
    }

    /// <summary>
    /// The "Drone" action map: every action the player uses, each bound for keyboard and mouse
    /// and for gamepad.
    /// </summary>
    public class DroneActions
    {
        public readonly InputAction Movement = new InputAction("Movement");
        public readonly InputAction MousePos = new InputAction("MousePos");
        public readonly InputAction Clicking = new InputAction("Clicking");
        public readonly InputAction GamepadAim = new InputAction("GamepadAim");
        public readonly InputAction PlaceOrUpgrade = new InputAction("PlaceOrUpgrade");
        public readonly InputAction Sell = new InputAction("Sell");
        public readonly InputAction Repair = new InputAction("Repair");
        public readonly InputAction TogglePlacementMode = new InputAction("TogglePlacementMode");
        public readonly InputAction VolumeChange = new InputAction("VolumeChange");
        public readonly InputAction SelectionLeft = new InputAction("SelectionLeft");
        public readonly InputAction SelectionUp = new InputAction("SelectionUp");
        public readonly InputAction SelectionRight = new InputAction("SelectionRight");
        public readonly InputAction SelectionDown = new InputAction("SelectionDown");
        public readonly InputAction CancelSelection = new InputAction("CancelSelection");

        public DroneActions()
        {
            Movement.AddCompositeBinding("2DVector")
                .With("Up", "<Keyboard>/w")
                .With("Down", "<Keyboard>/s")
                .With("Left", "<Keyboard>/a")
                .With("Right", "<Keyboard>/d");
            Movement.AddBinding("<Gamepad>/leftStick");
            MousePos.AddBinding("<Mouse>/position");
            Clicking.AddBinding("<Mouse>/leftButton");
            GamepadAim.AddBinding("<Gamepad>/rightStick");
            Bind(PlaceOrUpgrade, "<Keyboard>/space", "<Gamepad>/buttonSouth");
            Bind(CancelSelection, "<Keyboard>/tab", "<Gamepad>/buttonEast");
            Bind(Repair, "<Keyboard>/leftShift", "<Gamepad>/buttonWest");
            Bind(Sell, "<Keyboard>/leftCtrl", "<Gamepad>/buttonNorth");
            Bind(SelectionLeft, "<Keyboard>/1", "<Gamepad>/dpad/left");
            Bind(SelectionUp, "<Keyboard>/2", "<Gamepad>/dpad/up");
            Bind(SelectionRight, "<Keyboard>/3", "<Gamepad>/dpad/right");
            Bind(SelectionDown, "<Keyboard>/4", "<Gamepad>/dpad/down");
            Bind(TogglePlacementMode, "<Keyboard>/r", "<Gamepad>/leftStickPress");
            VolumeChange.AddCompositeBinding("1DAxis")
                .With("Negative", "<Keyboard>/minus")
                .With("Positive", "<Keyboard>/equals");
            VolumeChange.AddCompositeBinding("1DAxis")
                .With("Negative", "<Gamepad>/leftShoulder")
                .With("Positive", "<Gamepad>/rightShoulder");
        }

        public void Enable()
        {
            foreach (InputAction action in new[] { Movement, MousePos, Clicking, GamepadAim,
                PlaceOrUpgrade, Sell, Repair, TogglePlacementMode, VolumeChange, SelectionLeft,
                SelectionUp, SelectionRight, SelectionDown, CancelSelection })
            {
                action.Enable();
            }
        }

        // Binds a button action to one keyboard key and one gamepad button.
        private static void Bind(InputAction action, string keyboardPath, string gamepadPath)
        {
            action.AddBinding(keyboardPath);
            action.AddBinding(gamepadPath);
        }
    }
}
