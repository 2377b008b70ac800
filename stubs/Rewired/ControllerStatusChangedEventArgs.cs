// Stand-in for Rewired's ControllerStatusChangedEventArgs: what a connect event tells.
namespace Rewired
{
    /// <summary>
    /// Never built here, because ReInput never raises ControllerConnectedEvent.
    /// </summary>
    public class ControllerStatusChangedEventArgs : System.EventArgs
    {
        public readonly int controllerId;
        public readonly ControllerType controllerType;

        internal ControllerStatusChangedEventArgs(int controllerId, ControllerType controllerType)
        {
            this.controllerId = controllerId;
            this.controllerType = controllerType;
        }
    }
}
