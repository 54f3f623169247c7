// Stand-in for Unity's Input System package (UnityEngine.InputSystem): the mouse position and input
// actions. Not the package; the host sets the mouse position and presses actions itself
// (Vector2Control.Set, InputAction.Press).
using System.Collections.Generic;
using UnityEngine.InputSystem.Controls;

namespace UnityEngine.InputSystem.Controls
{
    public class Vector2Control
    {
        Vector2 current;

        internal Vector2Control() { }

        public Vector2 ReadValue() => current;

        // Stand-in only: the host moves the mouse.
        public void Set(Vector2 value) => current = value;
    }
}

namespace UnityEngine.InputSystem
{
    public class Mouse
    {
        Mouse() { }

        public static Mouse current { get; } = new Mouse();
        public Vector2Control position { get; } = new Vector2Control();
    }

    public class InputAction
    {
        static readonly List<InputAction> pressed = new();
        int pressedFrame = -1;

        public InputAction(string name = null) { this.name = name; }

        public string name { get; }
        public bool enabled { get; private set; }

        public void Enable() => enabled = true;
        public void Disable() => enabled = false;
        public bool WasPressedThisFrame() => enabled && pressedFrame == PlayerLoop.frameCount;

        // Stand-in only: a press counts during the whole next frame, if the action is enabled then.
        public void Press()
        {
            if (!pressed.Contains(this))
                pressed.Add(this);
        }

        internal static void BeginFrame()
        {
            foreach (InputAction action in pressed)
                if (action.enabled)
                    action.pressedFrame = PlayerLoop.frameCount;
            pressed.Clear();
        }

        internal static void ResetAll() => pressed.Clear();
    }

    public class InputActionReference : ScriptableObject
    {
        public InputAction action { get; private set; }

        public static InputActionReference Create(InputAction action)
        {
            InputActionReference reference = CreateInstance<InputActionReference>();
            reference.action = action;
            return reference;
        }
    }
}
