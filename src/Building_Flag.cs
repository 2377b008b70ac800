using UnityEngine;

/// <summary>
/// Flag building placed on the map's "Flag" markers.
/// </summary>
public class Building_Flag : Building {

}
