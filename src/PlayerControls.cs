/*
 * Wraps one InputActionAsset parsed from embedded JSON and exposes its actions as typed
 * properties. The constructor parses the JSON, then looks up the Player map and its three actions
 * once, throwing if any name is missing, so the cached action fields are never null afterwards.
 * Enable, Disable, Contains, enumeration and FindAction all forward to the asset. The Player
 * property hands out a small struct that reads the cached fields. Actions report presses only
 * while enabled, so callers enable the asset or the map first, and call Dispose when done to
 * destroy the asset.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;

/// <summary>
/// The actions of the PlayerControls input actions asset, in the form the Input System generates for
/// it: one "Player" map with Menu (Escape), Inventory (I or Tab) and SkipTurn (Space).
/// </summary>
public class @PlayerControls : IInputActionCollection2, IDisposable
{
    public InputActionAsset asset { get; }

    public @PlayerControls()
    {
        // FromJson builds a fresh asset on each construction, so two wrappers hold separate
        // actions with separate enabled state.
        asset = InputActionAsset.FromJson(@"{
    ""name"": ""PlayerControls"",
    ""maps"": [
        {
            ""name"": ""Player"",
            ""id"": ""3366fff1-c654-44ae-b677-ff7a3fa2f90d"",
            ""actions"": [
                {
                    ""name"": ""Menu"",
                    ""type"": ""Button"",
                    ""id"": ""d7bc84a2-81a7-47cf-88ec-e0b159003559"",
                    ""expectedControlType"": """",
                    ""processors"": """",
                    ""interactions"": """",
                    ""initialStateCheck"": false
                },
                {
                    ""name"": ""Inventory"",
                    ""type"": ""Button"",
                    ""id"": ""2d8696af-4a88-4b58-b46d-37250bd2dcb3"",
                    ""expectedControlType"": """",
                    ""processors"": """",
                    ""interactions"": """",
                    ""initialStateCheck"": false
                },
                {
                    ""name"": ""SkipTurn"",
                    ""type"": ""Button"",
                    ""id"": ""04146f4a-be85-46df-b74f-bd4017f5fdd1"",
                    ""expectedControlType"": """",
                    ""processors"": """",
                    ""interactions"": """",
                    ""initialStateCheck"": false
                }
            ],
            ""bindings"": [
                {
                    ""name"": """",
                    ""id"": ""11bd3c4a-48ee-4a40-a5c4-673360dc0f3e"",
                    ""path"": ""<Keyboard>/escape"",
                    ""interactions"": """",
                    ""processors"": """",
                    ""groups"": """",
                    ""action"": ""Menu"",
                    ""isComposite"": false,
                    ""isPartOfComposite"": false
                },
                {
                    ""name"": """",
                    ""id"": ""bd044ac7-71bd-438d-884e-3a1e85246a98"",
                    ""path"": ""<Keyboard>/i"",
                    ""interactions"": """",
                    ""processors"": """",
                    ""groups"": """",
                    ""action"": ""Inventory"",
                    ""isComposite"": false,
                    ""isPartOfComposite"": false
                },
                {
                    ""name"": """",
                    ""id"": ""42099a86-22e9-48b8-8d2a-93af5844a3b3"",
                    ""path"": ""<Keyboard>/tab"",
                    ""interactions"": """",
                    ""processors"": """",
                    ""groups"": """",
                    ""action"": ""Inventory"",
                    ""isComposite"": false,
                    ""isPartOfComposite"": false
                },
                {
                    ""name"": """",
                    ""id"": ""4511ee6b-9cf9-42ed-a7b2-1cbea9576ca0"",
                    ""path"": ""<Keyboard>/space"",
                    ""interactions"": """",
                    ""processors"": """",
                    ""groups"": """",
                    ""action"": ""SkipTurn"",
                    ""isComposite"": false,
                    ""isPartOfComposite"": false
                }
            ]
        }
    ],
    ""controlSchemes"": []
}");
        // Player
        m_Player = asset.FindActionMap("Player", throwIfNotFound: true);
        // The lookups go by name, so renaming an action in the JSON without changing these strings
        // makes the constructor throw.
        m_Player_Menu = m_Player.FindAction("Menu", throwIfNotFound: true);
        m_Player_Inventory = m_Player.FindAction("Inventory", throwIfNotFound: true);
        m_Player_SkipTurn = m_Player.FindAction("SkipTurn", throwIfNotFound: true);
    }

    public void Dispose()
    {
        // Destroys the asset made in the constructor; the cached map and actions belong to it and
        // go with it.
        UnityEngine.Object.Destroy(asset);
    }

    public bool Contains(InputAction action)
    {
        return asset.Contains(action);
    }

    public IEnumerator<InputAction> GetEnumerator()
    {
        return asset.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        // The non-generic enumerator reuses the generic one, so both walk the same actions of the
        // asset.
        return GetEnumerator();
    }

    /// <summary>
    /// Enables every map in the asset at once; here that is only the Player map.
    /// </summary>
    public void Enable()
    {
        asset.Enable();
    }

    public void Disable()
    {
        asset.Disable();
    }

    /// <summary>
    /// With the default throwIfNotFound of false, an unknown name or id gives null instead of an
    /// exception.
    /// </summary>
    public InputAction FindAction(string actionNameOrId, bool throwIfNotFound = false)
    {
        return asset.FindAction(actionNameOrId, throwIfNotFound);
    }

    // Player
    private readonly InputActionMap m_Player;
    /// <summary>
    /// Set once in the constructor and readonly, so every PlayerActions view returns these same
    /// instances.
    /// </summary>
    private readonly InputAction m_Player_Menu;
    private readonly InputAction m_Player_Inventory;
    private readonly InputAction m_Player_SkipTurn;

    /// <summary>
    /// A view of the "Player" map; copies share the wrapper's actions.
    /// </summary>
    public struct PlayerActions
    {
        private @PlayerControls m_Wrapper;

        /// <summary>
        /// Stores only the wrapper reference, so copying the struct is cheap and every copy acts on
        /// the same map.
        /// </summary>
        public PlayerActions(@PlayerControls wrapper) { m_Wrapper = wrapper; }

        public InputAction @Menu => m_Wrapper.m_Player_Menu;
        public InputAction @Inventory => m_Wrapper.m_Player_Inventory;
        public InputAction @SkipTurn => m_Wrapper.m_Player_SkipTurn;

        /// <summary>
        /// Enable and Disable here act on the Player map alone, unlike the wrapper's Enable and
        /// Disable, which act on the whole asset.
        /// </summary>
        public InputActionMap Get() { return m_Wrapper.m_Player; }
        public void Enable() { Get().Enable(); }
        public void Disable() { Get().Disable(); }
    }

    /// <summary>
    /// A new struct on each read; nothing is allocated on the heap, since it only carries the
    /// wrapper reference.
    /// </summary>
    public PlayerActions @Player => new PlayerActions(this);
}
