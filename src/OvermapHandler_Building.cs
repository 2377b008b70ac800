/*
 * Keeps a prefab on the overmap in step with one Overmap_Building. Spawn picks the prefab by the
 * building's type, parents it under OvermapHandler.instance and calls Setup, which places it,
 * colours it by side, sizes its range marker and registers for events. The owner then calls
 * MyUpdate repeatedly to follow position and build progress and to blink the Unbuilt child.
 * DestroySelf removes the event listener before destroying the object.
 */
using System;
using myNameSpace;
using UnityEngine;

public class OvermapHandler_Building : MonoBehaviour {
    public Overmap_Building overmapBuilding;
    private TextMesh armySizeTextMesh;

    private FunctionPeriodic unbuiltFunctionPeriodic;

    public void Setup(Overmap_Building overmapBuilding) {
        this.overmapBuilding = overmapBuilding;

        transform.localPosition = overmapBuilding.GetPosition();

        transform.Find("CircleSprite").GetComponent<SpriteRenderer>().color = overmapBuilding.IsEnemy() ? Overmap.colorEnemy : Overmap.colorFriendly;

        transform.Find("BuildBar").gameObject.SetActive(!overmapBuilding.IsBuilt());
        // The In child's x scale is set straight from GetProgress, with y fixed at 1.
        transform.Find("BuildBar").Find("In").localScale = new Vector3(overmapBuilding.GetProgress(), 1);

        // The range is doubled into a width across the marker, so a range of 3 gives a scale of 6
        // on both axes. The marker starts hidden.
        transform.Find("Range").localScale = new Vector3(overmapBuilding.GetBuildingRange() * 2, overmapBuilding.GetBuildingRange() * 2);
        transform.Find("Range").gameObject.SetActive(false);

        transform.Find("UpgradeLevel").GetComponent<SpriteRenderer>().sprite = SpriteHolder.GetOvermapNodeUpgradeLevelSprite(overmapBuilding.upgradeLevel);

        // DestroySelf removes the listener with this same callback and key.
        Event_Speaker.Add_Listener(Event_Callback, "OvermapHandler_Building");
    }

    /// <summary>
    /// The event's obj is not checked, so every building handler re-reads its own upgradeLevel on
    /// any building upgrade.
    /// </summary>
    private void Event_Callback(Event_Trigger trigger, object obj) {
        switch (trigger) {
        case Event_Trigger.Overmap_BuildingUpgraded:
            // Unity's null comparison keeps this from touching a transform whose GameObject has
            // been destroyed.
            if (transform != null) {
                transform.Find("UpgradeLevel").GetComponent<SpriteRenderer>().sprite = SpriteHolder.GetOvermapNodeUpgradeLevelSprite(overmapBuilding.upgradeLevel);
            }
            break;
        }
    }

    public void MyUpdate() {
        transform.localPosition = overmapBuilding.GetPosition();

        if (overmapBuilding.IsBuilt()) {
            transform.Find("BuildBar").gameObject.SetActive(false);
        } else {
            transform.Find("BuildBar").gameObject.SetActive(true);
            transform.Find("BuildBar").Find("In").localScale = new Vector3(overmapBuilding.GetProgress(), 1);
        }

        // Once the building is built, the blink is stopped and the Unbuilt child is hidden for
        // good.
        if (overmapBuilding.IsBuilt()) {
            if (unbuiltFunctionPeriodic != null) {
                unbuiltFunctionPeriodic.destroySelf();
            }

            transform.Find("Unbuilt").gameObject.SetActive(false);
        } else {
            // A blink is only created while the field is null, so repeated calls while unbuilt
            // start only one.
            if (unbuiltFunctionPeriodic == null) {
                // The closure owns state. Starting at 1, the first tick gives 0 and shows Unbuilt,
                // then it alternates hidden and shown.
                int state = 1;
                unbuiltFunctionPeriodic = FunctionPeriodic.NewFunc(
                    delegate {
                        if (this == null || transform == null) return;

                        state = (state + 1) % 2;

                        transform.Find("Unbuilt").gameObject.SetActive(state == 0);
                    },
                    delegate {
                        // This condition is true once the handler, its transform or the building
                        // is gone, or the building is dead or built.
                        return this == null || transform == null || overmapBuilding == null || overmapBuilding.IsDead() || overmapBuilding.IsBuilt();
                    }, 0.5f);
            }
        }
    }

    public Vector3 GetPosition() {
        return overmapBuilding.GetPosition();
    }

    public void DestroySelf() {
        Event_Speaker.Remove_Listener(Event_Callback, "OvermapHandler_Building");
        
        UnityEngine.Object.Destroy(gameObject);
    }

    public static OvermapHandler_Building Spawn(Overmap_Building overmapBuilding) {
        // The prefab name ends with the building's type, so each type needs its own prefab under
        // Overmap/.
        Transform t = UnityEngine.Object.Instantiate(Resource_Loader.Load("Overmap/pfOvermapHandler_Building_" + overmapBuilding.type)).transform;
        t.parent = OvermapHandler.instance.transform;

        OvermapHandler_Building ret = t.GetComponent<OvermapHandler_Building>();
        ret.Setup(overmapBuilding);

        return ret;
    }
}
