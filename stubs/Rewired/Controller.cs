// Stand-in for Rewired's Controller: a device assigned to a player (here only the keyboard).
namespace Rewired
{
    public class Controller
    {
        internal readonly int id;
        public readonly string name;
        public readonly ControllerType type;
        public readonly string hardwareName;
        public readonly string hardwareIdentifier;

        internal Controller(int id, string name, ControllerType type)
        {
            this.id = id;
            this.name = name;
            this.type = type;
            this.hardwareName = name;
            this.hardwareIdentifier = name;
        }
    }
}
