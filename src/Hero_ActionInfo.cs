using System.Collections.Generic;
using UnityEngine;

/*
 * One action a knight knows, with its level-scaled settings and use timer
 * Saved inside Hero_Info; Hero_Action is the running action it spawns
**/
public class Hero_ActionInfo {

    public enum Type {
        None,
        CombatAction,
        FovAttack,
        Inspire,
        Healing,
        Mortars,
        Earthshatter,
        ThrowTraps,
        Passive_ArrowDeflect,
        Passive_Regeneration,
        Passive_UnitRandomHealthButtons,
        Passive_RiposteWrongButton,
    }

    /// <summary>
    /// Returns null for a type that has no action info.
    /// </summary>
    public static Hero_ActionInfo Spawn(Type type) {
        // None and CombatAction (the knight's normal fighting) have no action info of their own.
        switch (type) {
            default:
            case Type.None:
            case Type.CombatAction:
                return null;
            case Type.FovAttack:                        return Hero_ActionInfo_FovAttack.Spawn();
            case Type.Inspire:                          return Hero_ActionInfo_Inspire.Spawn();
            case Type.Healing:                          return Hero_ActionInfo_Healing.Spawn();
            case Type.Mortars:                          return Hero_ActionInfo_Mortars.Spawn();
            case Type.Earthshatter:                     return Hero_ActionInfo_Earthshatter.Spawn();
            case Type.ThrowTraps:                       return Hero_ActionInfo_ThrowTraps.Spawn();
            case Type.Passive_ArrowDeflect:             return Hero_ActionInfo_Passive_ArrowDeflect.Spawn();
            case Type.Passive_Regeneration:             return Hero_ActionInfo_Passive_Regeneration.Spawn();
            case Type.Passive_UnitRandomHealthButtons:  return Hero_ActionInfo_Passive_UnitRandomHealthButtons.Spawn();
            case Type.Passive_RiposteWrongButton:       return Hero_ActionInfo_Passive_RiposteWrongButton.Spawn();
        }
    }

    /// <summary>
    /// A saved action is its type's name; the level-scaled settings are not saved, since
    /// Hero_Info's load runs SetupAll, which sets them again from the hero's levels.
    /// </summary>
    public static Hero_ActionInfo Load(string save) {
        return Spawn(MyUtils.GetEnumFromString<Type>(save));
    }

    public static string Save_Static(Hero_ActionInfo heroActionInfo) {
        return heroActionInfo.type.ToString();
    }

    /// <summary>
    /// Every type a hero of this side and level can be given.
    /// </summary>
    public static List<Type> GetAllTypesList(bool isEnemy, int level) {
        // A type comes with the lowest level the preset heroes carry it at (Hero_Info.GetMiniHeroInfo).
        // FovAttack every hero has from the start; CombatAction is no action info.
        // There are always more than SetupHeroActions asks for: friendly heroes need up to 5,
        // enemies up to 4.
        List<Type> typeList = new List<Type>();
        typeList.Add(Type.Healing);
        typeList.Add(Type.Mortars);
        typeList.Add(Type.Passive_ArrowDeflect);
        if (level >= 3) typeList.Add(Type.Inspire);
        if (level >= 5) typeList.Add(Type.Passive_Regeneration);
        if (level >= 5) typeList.Add(Type.ThrowTraps);
        if (level >= 7) typeList.Add(Type.Earthshatter);
        if (isEnemy) {
            // These two make the player's own buttons harder, so only enemies have them
            if (level >= 4) typeList.Add(Type.Passive_UnitRandomHealthButtons);
            if (level >= 9) typeList.Add(Type.Passive_RiposteWrongButton);
        }
        return typeList;
    }

    /// <summary>
    /// The battle's knight list shows an icon for every skill; None and CombatAction are none.
    /// </summary>
    public static bool ShowTypeInGameSceneHeroWindow(Type type) {
        switch (type) {
            case Type.None:
            case Type.CombatAction:
                return false;
            default:
                return true;
        }
    }

    // There are no string tables for skills: the name and description show the type's name, as
    // Localization shows a key's name.
    public static string GetName(Type type) {
        return type == Type.None ? string.Empty : type.ToString();
    }

    public static string GetDescription(Type type) {
        return type == Type.None ? string.Empty : type + "_Description";
    }


    public Type type;
    // Time.time from which the action can be used again
    private float useTime;

    // Hero_Info.SetupAll passes the hero's level plus its defense or attack level (0 to 18); the
    // kinds with level-scaled settings set them up from it, the others have none.
    public virtual void SetupDefense(int level) {
    }

    public virtual void SetupAttack(int level) {
    }

    public bool IsPassive() {
        switch (type) {
            case Type.Passive_ArrowDeflect:
            case Type.Passive_Regeneration:
            case Type.Passive_UnitRandomHealthButtons:
            case Type.Passive_RiposteWrongButton:
                return true;
            default:
                return false;
        }
    }

    // Seconds before a knight uses the action again
    public float GetCooldown() {
        switch (type) {
            default:                return 10f;
            case Type.FovAttack:    return 3f;
            case Type.Inspire:      return 20f;
            case Type.Healing:      return 15f;
            case Type.Mortars:      return 12f;
            case Type.Earthshatter: return 15f;
            case Type.ThrowTraps:   return 12f;
        }
    }

    public bool CanUse() {
        return Time.time >= useTime;
    }

    public void ActionSpawned(Hero_Action heroAction) {
        useTime = Time.time + GetCooldown();
    }
}
