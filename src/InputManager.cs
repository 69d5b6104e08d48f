/*
 * Creates the generated PlayerControls input actions and forwards the Menu, Inventory and Skip
 * Turn actions to plain C# events. The action objects are static, so each Awake replaces them for
 * all code that reads them. The events belong to each instance.
 */
using UnityEngine.InputSystem;
using UnityEngine;

public class InputManager : MonoBehaviour
{
    public static PlayerControls _inputActions;
    public static PlayerControls.PlayerActions _playerActions;

    public event System.Action OnMenuPressed;
    public event System.Action OnInventoryPressed;
    public event System.Action OnSkipTurnPressed;

    private void Awake()
    {
        _inputActions = new PlayerControls();
        _playerActions = _inputActions.Player;

        SetupCallbacks();
    }
    private void SetupCallbacks()
    {
        _playerActions.Menu.performed += ctx => OnMenuPressed?.Invoke();
        _playerActions.Inventory.performed += ctx => OnInventoryPressed?.Invoke();
        _playerActions.SkipTurn.performed += ctx => OnSkipTurnPressed?.Invoke();
    }
    private void OnEnable()
    {
        // The actions fire only while this component is enabled.
        _inputActions.Enable();
    }
    private void OnDisable()
    {
        _inputActions.Disable();
    }
}
