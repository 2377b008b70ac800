/*
 * Shows a roaming army on the overmap. Spawn instantiates the roamer prefab under
 * OvermapHandler.instance and calls Setup. Setup places the prefab, labels its soldier count, and
 * picks both the circle colour and the army sprite by side. MyUpdate follows position on each call
 * and rewrites the label only when the count changes.
 */
using System;
using UnityEngine;

public class OvermapHandler_Roamer : MonoBehaviour {
    public Overmap_Roamer overmapRoamer;
    private TextMesh armySizeTextMesh;

    public void Setup(Overmap_Roamer overmapRoamer) {
        this.overmapRoamer = overmapRoamer;

        transform.localPosition = overmapRoamer.GetPosition();

        armySizeTextMesh = transform.Find("ArmySizeTextMesh").GetComponent<TextMesh>();
        armySizeTextMesh.text = "" + overmapRoamer.army.soldierAmount;

        transform.Find("CircleSprite").GetComponent<SpriteRenderer>().color = overmapRoamer.IsEnemy() ? Overmap.colorEnemy : Overmap.colorFriendly;

        transform.Find("Sprite").GetComponent<SpriteRenderer>().sprite = overmapRoamer.IsEnemy() ? SpriteHolder.instance.s_overmapArmyEnemy : SpriteHolder.instance.s_overmapArmyFriendly;
    }

    /// <summary>
    /// The starting value of -1 forces the first MyUpdate to write the label, unless the count is
    /// itself -1.
    /// </summary>
    private int lastSoldierAmount = -1;
    public void MyUpdate() {
        transform.localPosition = overmapRoamer.GetPosition();

        // Comparing against the cached count avoids rebuilding the label string on calls where
        // nothing changed.
        if(lastSoldierAmount != overmapRoamer.army.soldierAmount) {
            lastSoldierAmount = overmapRoamer.army.soldierAmount;
            armySizeTextMesh.text = lastSoldierAmount.ToString();
        }
    }

    public Vector3 GetPosition() {
        return overmapRoamer.GetPosition();
    }

    public Army GetArmy() {
        return overmapRoamer.army;
    }

    public void DestroySelf() {
        UnityEngine.Object.Destroy(gameObject);
    }

    public static OvermapHandler_Roamer Spawn(Overmap_Roamer overmapRoamer) {
        Transform t = UnityEngine.Object.Instantiate(Resource_Loader.Load("Overmap/pfOvermapHandler_Roamer")).transform;
        t.parent = OvermapHandler.instance.transform;

        OvermapHandler_Roamer ret = t.GetComponent<OvermapHandler_Roamer>();
        ret.Setup(overmapRoamer);

        return ret;
    }
}
