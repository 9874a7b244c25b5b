// Stand-in for the MOGA gamepad plugin: no MOGA pad is ever connected, so its axes read 0.
using System.Collections.Generic;

public static class MogaInput
{
    public enum GamepadAxis { AXIS_X = 0, AXIS_Y = 1, AXIS_Z = 11, AXIS_RZ = 14 }
    public enum ControllerState { CONTROLLER_STATE_DISCONNECTED = 0, CONTROLLER_STATE_CONNECTED = 1 }
    static readonly Dictionary<string, int> axes = new Dictionary<string, int>();
    public static void RegisterInputAxis(string name, int axis) => axes[name] = axis;
    public static ControllerState GetControllerState() => ControllerState.CONTROLLER_STATE_DISCONNECTED;
    public static float GetAxis(string name) => 0f;
}
