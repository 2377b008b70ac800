using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sits on GameHandler's MapAreas/Camera child: the battle map's bounds and its named special areas
/// (lists of positions, such as "RoamPositions").
/// </summary>
public class MapAreas : MonoBehaviour {

    public static MapAreas instance;
    public static Dictionary<string, List<Vector3>> specialAreasDic;

    public float minX;
    public float minY;
    public float maxX;
    public float maxY;

    public void Init() {
        throw new System.NotImplementedException();
    }
}
