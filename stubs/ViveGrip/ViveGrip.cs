// Stand-in for ViveGrip: the controller handler gives its controller's SteamVR device, the grip
// point finds the handler on its controller, and the grabbable marks what a hand may grab.
using UnityEngine;

public class ViveGrip_ControllerHandler : MonoBehaviour
{
    readonly SteamVR_Controller.Device device = new SteamVR_Controller.Device();

    public SteamVR_Controller.Device Device() => device;
}

public class ViveGrip_GripPoint : MonoBehaviour
{
    public ViveGrip_ControllerHandler controller;

    void Awake()
    {
        controller = GetComponent<ViveGrip_ControllerHandler>();
    }
}

public class ViveGrip_Grabbable : MonoBehaviour
{
}
