// Stand-in for Rewired's ControllerType: the kinds of device.
namespace Rewired
{
    public enum ControllerType
    {
        Keyboard,
        Joystick,
    }
}
