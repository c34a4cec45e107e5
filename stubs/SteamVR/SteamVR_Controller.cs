// Stand-in for SteamVR's controller input: a device holds the buttons held down and the thumbpad
// position, which the host sets as a Vive controller would report them.
public class SteamVR_Controller
{
    public class ButtonMask
    {
        public const ulong Trigger = 1;
    }

    public class Device
    {
        /// <summary>
        /// The host's part: a ButtonMask bit for each button held down, and the thumbpad position.
        /// </summary>
        public ulong pressed;
        public UnityEngine.Vector2 axis;

        public bool GetPress(ulong buttonMask) => (pressed & buttonMask) != 0;

        public UnityEngine.Vector2 GetAxis(Valve.VR.EVRButtonId buttonId) => axis;
    }
}

namespace Valve.VR
{
    public enum EVRButtonId
    {
        k_EButton_Axis0 = 32
    }
}

namespace Valve.VR.InteractionSystem
{
    /// <summary>
    /// The scripts import this namespace and use none of it.
    /// </summary>
    static class Namespace
    {
    }
}
