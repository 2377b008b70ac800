/*
 * Shows one Overmap_Convoy on the overmap. Spawn instantiates the convoy prefab under
 * OvermapHandler.instance and calls Setup. Setup places the prefab, fills in the soldier and gold
 * labels and colours it by side. MyUpdate then follows the convoy's position and soldier count.
 * The gold label is written only once, in Setup.
 */
using System;
using UnityEngine;

public class OvermapHandler_Convoy : MonoBehaviour {
    public Overmap_Convoy overmapConvoy;
    private TextMesh armySizeTextMesh;
    private TextMesh goldAmountTextMesh;

    /// <summary>
    /// Setup must run before MyUpdate, because it assigns armySizeTextMesh, which MyUpdate writes
    /// to.
    /// </summary>
    public void Setup(Overmap_Convoy overmapConvoy) {
        this.overmapConvoy = overmapConvoy;

        transform.localPosition = overmapConvoy.GetPosition();

        armySizeTextMesh = transform.Find("ArmySizeTextMesh").GetComponent<TextMesh>();
        armySizeTextMesh.text = "" + overmapConvoy.army.soldierAmount;

        goldAmountTextMesh = transform.Find("GoldAmountTextMesh").GetComponent<TextMesh>();
        goldAmountTextMesh.text = "" + GetGoldAmount();

        transform.Find("CircleSprite").GetComponent<SpriteRenderer>().color = overmapConvoy.IsEnemy() ? Overmap.colorEnemy : Overmap.colorFriendly;
    }

    public void MyUpdate() {
        transform.localPosition = overmapConvoy.GetPosition();

        // The label is rewritten on every call, even when the count has not changed.
        armySizeTextMesh.text = "" + overmapConvoy.army.soldierAmount;
    }

    public Vector3 GetPosition() {
        return overmapConvoy.GetPosition();
    }

    public Army GetArmy() {
        return overmapConvoy.army;
    }

    public int GetGoldAmount() {
        return overmapConvoy.goldAmount;
    }

    public void DestroySelf() {
        UnityEngine.Object.Destroy(gameObject);
    }

    public static OvermapHandler_Convoy Spawn(Overmap_Convoy overmapConvoy) {
        Transform t = UnityEngine.Object.Instantiate(Resource_Loader.Load("Overmap/pfOvermapHandler_Convoy")).transform;
        t.parent = OvermapHandler.instance.transform;

        OvermapHandler_Convoy ret = t.GetComponent<OvermapHandler_Convoy>();
        ret.Setup(overmapConvoy);

        return ret;
    }
}
