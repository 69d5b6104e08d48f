// Stand-in for UnityEngine.InputSystem.InputAction and its CallbackContext (Unity Input System): a named action the host performs.
using System;

namespace UnityEngine.InputSystem
{
    public enum InputActionPhase { Disabled, Waiting, Started, Performed, Canceled }

    /// <summary>
    /// An action such as "Menu". No device drives it: the host presses it with Trigger(), which, while the action is
    /// enabled, raises started, performed and canceled, as a button pressed and released does.
    /// </summary>
    public sealed class InputAction
    {
        /// <summary>What a callback is told: which action, and in which phase.</summary>
        public struct CallbackContext
        {
            public InputAction action { get; internal set; }
            public InputActionPhase phase { get; internal set; }
        }

        public InputAction(string name = null)
        {
            this.name = name;
        }

        public string name { get; }
        internal string id;
        public InputActionMap actionMap { get; internal set; }
        public bool enabled { get; private set; }

        public event Action<CallbackContext> started;
        public event Action<CallbackContext> performed;
        public event Action<CallbackContext> canceled;

        public void Enable() => enabled = true;
        public void Disable() => enabled = false;

        /// <summary>Host's feed: one press and release of the action. Does nothing while the action is disabled.</summary>
        public void Trigger()
        {
            if (!enabled) return;
            started?.Invoke(new CallbackContext { action = this, phase = InputActionPhase.Started });
            performed?.Invoke(new CallbackContext { action = this, phase = InputActionPhase.Performed });
            canceled?.Invoke(new CallbackContext { action = this, phase = InputActionPhase.Canceled });
        }
    }
}
