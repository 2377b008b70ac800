using System.Collections.Generic;
using UnityEngine;

/*
 * How much a hit takes from each kind of target
 * Built with six amounts: player, minion, shielder, arrow, hero, building
**/
public class Damage_Info {

    public int player;
    public int minion;
    public int shielder;
    public int arrow;
    public int hero;
    public int building;

    // Set only by the typed constructor (Combo_Bolt)
    public DamageType damageType;
    public ActionType actionType;
    public ITargetable attacker;
    public AttackType attackType;

    public Damage_Info(int player, int minion, int shielder, int arrow, int hero, int building) {
        this.player = player;
        this.minion = minion;
        this.shielder = shielder;
        this.arrow = arrow;
        this.hero = hero;
        this.building = building;
    }

    /// <summary>
    /// The minion amount given as a named value (Object_Twitch_MeteorShower_Rock).
    /// </summary>
    public Damage_Info(int player, Damage_Value minion, int shielder, int arrow, int hero, int building)
        : this(player, (int)minion, shielder, arrow, hero, building) {
    }

    /// <summary>
    /// A typed hit (Combo_Bolt): only the hero and building amounts are given as numbers.
    /// </summary>
    public Damage_Info(DamageType damageType, ActionType actionType, ITargetable attacker, AttackType attackType, int hero, int building) {
        this.damageType = damageType;
        this.actionType = actionType;
        this.attacker = attacker;
        this.attackType = attackType;
        this.hero = hero;
        this.building = building;
    }

    // The six amounts in the constructor's order (Hero_Info saves its hits with them).
    public string Save() {
        string[] content = new string[] {
            "" + player, "" + minion, "" + shielder, "" + arrow, "" + hero, "" + building
        };
        return string.Join("#DAMAGEINFO#", content);
    }

    public static Damage_Info Load(string save) {
        string[] content = MyUtils.SplitString(save, "#DAMAGEINFO#");
        return new Damage_Info(int.Parse(content[0]), int.Parse(content[1]), int.Parse(content[2]), int.Parse(content[3]), int.Parse(content[4]), int.Parse(content[5]));
    }

    // The six amounts as one byte each, in the constructor's order (the arrow spawn message carries them)
    public byte[] Save_Byte() {
        return new byte[] { (byte)player, (byte)minion, (byte)shielder, (byte)arrow, (byte)hero, (byte)building };
    }

    public static Damage_Info Load_Byte(byte[] byteArr) {
        return new Damage_Info(byteArr[0], byteArr[1], byteArr[2], byteArr[3], byteArr[4], byteArr[5]);
    }
}
