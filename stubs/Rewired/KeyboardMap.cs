// Stand-in for Rewired's KeyboardMap: the keyboard rows of a player's map (category 0, layout 0).
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
    public class KeyboardMap
    {
        internal readonly int categoryId;
        internal readonly int layoutId;
        internal readonly List<ActionElementMap> buttonMaps = new List<ActionElementMap>();

        KeyboardMap(int categoryId, int layoutId)
        {
            this.categoryId = categoryId;
            this.layoutId = layoutId;
        }

        // The default map of the configuration: row i is what Options.SetRewiredKeybinds writes
        // keyCodes[i] into, with the default keys of Options.
        internal static KeyboardMap CreateDefault()
        {
            // Rows are built in code with fixed keys, while Rewired builds a player's maps from
            // its Input Manager configuration; every row here gets ModifierKeyFlags.None.
            KeyboardMap map = new KeyboardMap(0, 0);
            map.AddRow("Menu_Select", Pole.Positive, KeyCode.Space);
            map.AddRow("Menu_Up", Pole.Positive, KeyCode.UpArrow);
            map.AddRow("Menu_Down", Pole.Positive, KeyCode.DownArrow);
            map.AddRow("Menu_Left", Pole.Positive, KeyCode.LeftArrow);
            map.AddRow("Menu_Right", Pole.Positive, KeyCode.RightArrow);
            map.AddRow("Menu_Back", Pole.Positive, KeyCode.Z);
            map.AddRow("Menu_Prev", Pole.Positive, KeyCode.Delete);
            map.AddRow("Menu_Next", Pole.Positive, KeyCode.PageDown);
            map.AddRow("Menu_Action_2", Pole.Positive, KeyCode.X);
            map.AddRow("Menu_Action_1", Pole.Positive, KeyCode.C);
            map.AddRow("ComboWindow", Pole.Positive, KeyCode.F);
            map.AddRow("RunOvermapSim", Pole.Positive, KeyCode.F);
            map.AddRow("Attack_X", Pole.Positive, KeyCode.C);
            map.AddRow("Attack_Y", Pole.Positive, KeyCode.X);
            map.AddRow("Dash", Pole.Positive, KeyCode.Space);
            map.AddRow("Counter", Pole.Positive, KeyCode.Z);
            map.AddRow("Move_Vertical", Pole.Positive, KeyCode.UpArrow);
            map.AddRow("Move_Vertical", Pole.Negative, KeyCode.DownArrow);
            map.AddRow("Move_Horizontal", Pole.Negative, KeyCode.LeftArrow);
            map.AddRow("Move_Horizontal", Pole.Positive, KeyCode.RightArrow);
            map.AddRow("StartButton", Pole.Positive, KeyCode.Escape);
            map.AddRow("SelectButton", Pole.Positive, KeyCode.Backspace);
            map.AddRow("MoveSecondary_Vertical", Pole.Positive, KeyCode.W);
            map.AddRow("MoveSecondary_Vertical", Pole.Negative, KeyCode.S);
            map.AddRow("MoveSecondary_Horizontal", Pole.Negative, KeyCode.A);
            map.AddRow("MoveSecondary_Horizontal", Pole.Positive, KeyCode.D);
            return map;
        }

        void AddRow(string actionName, Pole axisContribution, KeyCode keyCode)
        {
            buttonMaps.Add(new ActionElementMap(buttonMaps.Count, ReInput.GetActionId(actionName), axisContribution, keyCode, ModifierKeyFlags.None));
        }

        // The row at this index, or null past the last row.
        public ActionElementMap GetButtonMap(int index)
        {
            if (index < 0 || index >= buttonMaps.Count) return null;
            return buttonMaps[index];
        }

        // Rewrites the row whose id is elementMapId in place; false when there is no such row.
        public bool ReplaceElementMap(int elementMapId, int actionId, Pole axisContribution, KeyCode keyCode, ModifierKeyFlags modifierKeyFlags)
        {
            for (int i = 0; i < buttonMaps.Count; i++)
            {
                if (buttonMaps[i].id == elementMapId)
                {
                    buttonMaps[i] = new ActionElementMap(elementMapId, actionId, axisContribution, keyCode, modifierKeyFlags);
                    return true;
                }
            }
            return false;
        }
    }
}
