// Stand-in for Rewired's Joystick: a gamepad controller (none is ever connected here).
namespace Rewired
{
    public class Joystick : Controller
    {
        public readonly System.Guid hardwareTypeGuid;

        internal Joystick(int id, string name, System.Guid hardwareTypeGuid) : base(id, name, ControllerType.Joystick)
        {
            this.hardwareTypeGuid = hardwareTypeGuid;
        }
    }
}
