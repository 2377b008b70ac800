/*
 * Places a marker at a battle's world location. Spawn instantiates a prefab held by
 * SpriteHolder.instance under OvermapHandler.instance and calls Setup. Setup sets the position
 * once. MyUpdate does nothing, so the marker stays where Setup put it until DestroySelf.
 */
using System;
using UnityEngine;

public class OvermapHandler_OvermapBattle : MonoBehaviour {
    public Overmap_Battle overmapBattle;
    public void Setup(Overmap_Battle overmapBattle) {
        this.overmapBattle = overmapBattle;

        transform.localPosition = overmapBattle.worldBattleLocationPosition;
    }

    public void MyUpdate() {
    }

    public Vector3 GetPosition() {
        return overmapBattle.worldBattleLocationPosition;
    }

    public void DestroySelf() {
        UnityEngine.Object.Destroy(gameObject);
    }

    public static OvermapHandler_OvermapBattle Spawn(Overmap_Battle overmapBattle) {
        Transform t = UnityEngine.Object.Instantiate(SpriteHolder.instance.t_pfOvermap_Battle).transform;
        t.parent = OvermapHandler.instance.transform;

        OvermapHandler_OvermapBattle ret = t.GetComponent<OvermapHandler_OvermapBattle>();
        ret.Setup(overmapBattle);

        return ret;
    }
}
