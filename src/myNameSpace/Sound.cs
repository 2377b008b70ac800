/*
 * Names the sound effects; each member's int value follows its position, from Menu_Click at 0 to
 * BulletTime_Out at 15.
 */
namespace myNameSpace
{
    /// <summary>
    /// Every sound effect Sound_Manager.PlaySound can play.
    /// </summary>
    public enum Sound
    {
        Menu_Click,
        Open_Map,
        Ding,
        ExperienceTick,
        Victory,
        Defeat,
        Sword_Hit,
        Sword_Kill,
        Sword_Wrong,
        Sword_Sheathe,
        Arrow_Hit,
        Arrow_Deflect,
        Dash,
        ComboButton,
        BulletTime_In,
        BulletTime_Out,
    }
}
