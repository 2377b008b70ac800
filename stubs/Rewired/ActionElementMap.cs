// Stand-in for Rewired's ActionElementMap: one row of a controller map (an action bound to a key).
using UnityEngine;

namespace Rewired
{
    public class ActionElementMap
    {
        public readonly int id;
        public readonly int actionId;
        public readonly Pole axisContribution;
        public readonly ModifierKeyFlags modifierKeyFlags;
        internal readonly KeyCode keyCode;

        internal ActionElementMap(int id, int actionId, Pole axisContribution, KeyCode keyCode, ModifierKeyFlags modifierKeyFlags)
        {
            this.id = id;
            this.actionId = actionId;
            this.axisContribution = axisContribution;
            this.keyCode = keyCode;
            this.modifierKeyFlags = modifierKeyFlags;
        }
    }
}
