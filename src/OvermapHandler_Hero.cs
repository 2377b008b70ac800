/*
 * Shows an AI hero on the overmap. Spawn instantiates the hero prefab under
 * OvermapHandler.instance and calls Setup. Setup places the prefab, labels its army and level,
 * colours it by side and dresses the skeleton body with the hero's overmap sprite sheet. Friendly
 * heroes keep an active FogOfWarClearer; enemies lose it. MyUpdate follows position and army size
 * on each call.
 */
using System;
using UnityEngine;

public class OvermapHandler_Hero : MonoBehaviour {
    public Overmap_Hero overmapHero;
    private TextMesh armySizeTextMesh;

    public void Setup(Overmap_Hero overmapHero) {
        this.overmapHero = overmapHero;

        transform.localPosition = overmapHero.GetPosition();

        armySizeTextMesh = transform.Find("ArmySizeTextMesh").GetComponent<TextMesh>();
        armySizeTextMesh.text = "" + overmapHero.army.soldierAmount;

        transform.Find("CircleSprite").GetComponent<SpriteRenderer>().color = overmapHero.IsEnemy() ? Overmap.colorEnemy : Overmap.colorFriendly;

        // The static skeleton setup runs before this instance's Init, in the same order as the
        // player handler uses.
        UnitSkeleton.Init_Static();
        UnitSkeleton unitSkeleton = transform.Find("Body").GetComponent<UnitSkeleton>();
        transform.Find("Body").GetComponent<MeshRenderer>().material.mainTexture = overmapHero.GetSkeletonSpriteSheetOvermap();
        unitSkeleton.Init(new Sprite_Tiles(), 1);

        // Level is shown one-based, so a stored level of 0 reads "1".
        transform.Find("Level").GetComponent<TextMesh>().text = "" + (overmapHero.heroInfo.level + 1);

        if (overmapHero.IsEnemy()) {
            // Enemy heroes have the fog clearer destroyed rather than just disabled, so only
            // friendly heroes can reveal the map.
            UnityEngine.Object.Destroy(transform.Find("FogOfWarClearer").gameObject);
        } else {
            transform.Find("FogOfWarClearer").gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Rebuilds normals, then tangents, which Unity derives from the normals, then bounds, for the
    /// body mesh.
    /// </summary>
    public void RecalculateNormals() {
        transform.Find("Body").GetComponent<MeshFilter>().mesh.RecalculateNormals();
        transform.Find("Body").GetComponent<MeshFilter>().mesh.RecalculateTangents();
        transform.Find("Body").GetComponent<MeshFilter>().mesh.RecalculateBounds();
    }

    public void MyUpdate() {
        transform.localPosition = overmapHero.GetPosition();

        armySizeTextMesh.text = overmapHero.army.soldierAmount.ToString();
    }

    public Vector3 GetPosition() {
        return overmapHero.GetPosition();
    }

    public Army GetArmy() {
        return overmapHero.army;
    }

    public void DestroySelf() {
        UnityEngine.Object.Destroy(gameObject);
    }

    public static OvermapHandler_Hero Spawn(Overmap_Hero overmapHero) {
        Transform t = UnityEngine.Object.Instantiate(Resource_Loader.Load("Overmap/pfOvermapHandler_Hero")).transform;
        t.parent = OvermapHandler.instance.transform;

        OvermapHandler_Hero ret = t.GetComponent<OvermapHandler_Hero>();
        ret.Setup(overmapHero);

        return ret;
    }
}
