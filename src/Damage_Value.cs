/// <summary>
/// Named damage amounts. Normal is 2, the minion amount of Object_TrebuchetRock, whose
/// near-duplicate Object_Twitch_MeteorShower_Rock passes Normal in the same place.
/// </summary>
public enum Damage_Value {
    Normal = 2,
}
