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

    private void Awake() {
        instance = this;
    }

    /// <summary>
    /// Reads the areas BuildMap moved in beside this object, each a list of its children's
    /// positions, and hands the roam positions to the capture points and to both headquarters.
    /// </summary>
    public void Init() {
        instance = this;
        specialAreasDic = new Dictionary<string, List<Vector3>>();
        foreach (Transform area in transform.parent) {
            if (area == transform) continue;
            List<Vector3> positionList = new List<Vector3>();
            foreach (Transform point in area) {
                Vector3 position = point.position;
                position.z = 0f;
                positionList.Add(position);
            }
            specialAreasDic[area.name] = positionList;
        }

        List<Vector3> roamPositions;
        if (specialAreasDic.TryGetValue("RoamPositions", out roamPositions)) {
            foreach (CapturePoint capturePoint in CapturePoint.instanceList) {
                // Each point drops the positions too close to it, so each gets a list of its own
                capturePoint.SetRoamPositions(new List<Vector3>(roamPositions));
            }
            foreach (bool isEnemy in new bool[] { false, true }) {
                IHeadquarters headquarters = Headquarters.GetHeadquarters(isEnemy);
                if (headquarters != null) headquarters.SetIdlePositionList(roamPositions);
            }
        }
    }
}
