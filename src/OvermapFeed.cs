using System.Collections.Generic;
using UnityEngine;

// The overmap news feed: nodes repaired or destroyed, castles taken, units killed.
// Shown by Window_OvermapFeed.
public static class OvermapFeed {

    // What happened, oldest first; null until Init after a ResetInit (a new or loaded game).
    private static List<string> eventList;

    // Called with each new line (Window_OvermapFeed shows it).
    public static System.Action<string> OnEventAdded;

    public static void ResetInit() {
        eventList = null;
    }

    // Every entry to the overmap calls this; only the first after ResetInit starts an empty feed.
    public static void Init() {
        if (eventList != null) return;
        eventList = new List<string>();
    }

    public static List<string> GetEventList() {
        return eventList;
    }

    public static void AddEvent_NodeRepaired(OvermapNode overmapNode) {
        AddEvent(GetTeamName(overmapNode.IsEnemy()) + " " + overmapNode.GetTypeString() + " repaired");
    }

    public static void AddEvent_NodeDestroyed(OvermapNode overmapNode) {
        AddEvent(GetTeamName(overmapNode.IsEnemy()) + " " + overmapNode.GetTypeString() + " destroyed");
    }

    // Called as the castle's region changes hands, so the castle already shows its new team.
    public static void AddEvent_CastleTaken(OvermapNode overmapNode) {
        AddEvent(overmapNode.GetTypeString() + " taken by the " + GetTeamName(overmapNode.IsEnemy()));
    }

    public static void AddEvent_UnitDied(IOvermapBattleable unit, List<IOvermapBattleable> killerList) {
        string text = GetTeamName(unit.IsEnemy()) + " " + GetUnitName(unit) + " defeated";
        if (killerList.Count > 0) {
            List<string> killerNameList = new List<string>();
            foreach (IOvermapBattleable killer in killerList) {
                killerNameList.Add(GetUnitName(killer));
            }
            text += " by " + string.Join(", ", killerNameList.ToArray());
        }
        AddEvent(text);
    }

    private static void AddEvent(string text) {
        eventList.Add(text);
        if (OnEventAdded != null) {
            OnEventAdded(text);
        }
    }

    private static string GetTeamName(bool isEnemy) {
        return isEnemy ? Localization.GetString(Localization.Key.Enemy) : Localization.GetString(Localization.Key.Friendly);
    }

    private static string GetUnitName(IOvermapBattleable unit) {
        if (unit is Overmap_Hero) {
            Overmap_Hero overmapHero = (Overmap_Hero)unit;
            if (overmapHero.IsPlayer()) return GameState.playerInfo.playerName;
            return overmapHero.GetName();
        }
        if (unit is Overmap_Roamer) return Localization.GetString(Localization.Key.Roamers);
        if (unit is Overmap_Convoy) return Localization.GetString(Localization.Key.Convoy);
        if (unit is Overmap_Building) return ((Overmap_Building)unit).GetName();
        if (unit is Overmap_NodeArmyHolder) return ((Overmap_NodeArmyHolder)unit).overmapNode.GetTypeString();
        return string.Empty;
    }
}
