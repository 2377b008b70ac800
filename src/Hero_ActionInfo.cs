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
        throw new System.NotImplementedException();
    }

    public static Hero_ActionInfo Load(string save) {
        throw new System.NotImplementedException();
    }

    public static string Save_Static(Hero_ActionInfo heroActionInfo) {
        throw new System.NotImplementedException();
    }

    /// <summary>
    /// Every type a hero of this side and level can be given.
    /// </summary>
    public static List<Type> GetAllTypesList(bool isEnemy, int level) {
        throw new System.NotImplementedException();
    }

    public static bool ShowTypeInGameSceneHeroWindow(Type type) {
        throw new System.NotImplementedException();
    }

    public static string GetName(Type type) {
        throw new System.NotImplementedException();
    }

    public static string GetDescription(Type type) {
        throw new System.NotImplementedException();
    }


    public Type type;

    public void SetupDefense(int level) {
        throw new System.NotImplementedException();
    }

    public void SetupAttack(int level) {
        throw new System.NotImplementedException();
    }

    public bool IsPassive() {
        throw new System.NotImplementedException();
    }

    public bool CanUse() {
        throw new System.NotImplementedException();
    }

    public void ActionSpawned(Hero_Action heroAction) {
        throw new System.NotImplementedException();
    }
}
