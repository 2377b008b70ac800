/*
 * Shows one OvermapNode (castle, outpost, village or hideout) on the overmap. Spawn instantiates
 * the node prefab and calls Setup, which caches the text meshes, chooses the sprite, fills in the
 * labels and, for a dead node, shows the repair bar and starts smoke. Event_Callback reacts to
 * upgrade, death, repair and takeover events by redrawing these parts. Unity's Update drives the
 * repair bar and smoke every frame. MyUpdate, called by the owner, rewrites the army and gold
 * labels only when their values change.
 */
using System;
using myNameSpace;
using UnityEngine;

public class OvermapHandler_Node : MonoBehaviour {
    public OvermapNode overmapNode;
    private TextMesh armySizeTextMesh;
    private TextMesh goldAmountTextMesh;

    /// <summary>
    /// Only x is changed per frame, to the repair fraction. y stays at 1.
    /// </summary>
    private Vector3 repairBarInTransScale = new Vector3(0, 1);
    private Transform repairBarInTrans;

    /// <summary>
    /// The starting value of -1 makes the first MyUpdate write the label, unless the amount is
    /// itself -1.
    /// </summary>
    private int lastSoldierAmount = -1;
    private int lastGoldAmount = -1;

    private Emiter_OvermapNodeSmoke emiter_OvermapNodeSmoke;

    /// <summary>
    /// When set, Update copies this flag onto the node every frame.
    /// </summary>
    public bool TESTING = false;

    public void Setup(OvermapNode overmapNode) {
        this.overmapNode = overmapNode;

        armySizeTextMesh = transform.Find("ArmySizeTextMesh").GetComponent<TextMesh>();
        armySizeTextMesh.text = "" + overmapNode.GetArmy().soldierAmount;

        transform.localPosition = overmapNode.GetPosition();

        goldAmountTextMesh = transform.Find("GoldAmountTextMesh").GetComponent<TextMesh>();
        // goldAmountTextMesh must be assigned before SetupSpriteVisual, which blanks it for
        // outposts and hideouts.
        goldAmountTextMesh.text = "0";

        SetupSpriteVisual();

        transform.Find("CircleSprite").GetComponent<SpriteRenderer>().color = overmapNode.IsEnemy() ? Overmap.colorEnemy : Overmap.colorFriendly;
        transform.Find("UpgradeLevel").GetComponent<SpriteRenderer>().sprite = SpriteHolder.GetOvermapNodeUpgradeLevelSprite(overmapNode.upgradeLevel);

        // Difficulty is shown one-based, so a difficulty of 0 reads "1".
        transform.Find("DefenseLevel").GetComponent<TextMesh>().text = "" + (overmapNode.difficulty + 1);

        transform.Find("RepairBar").gameObject.SetActive(overmapNode.IsDead());
        repairBarInTrans = transform.Find("RepairBar").Find("In");

        if (overmapNode.IsDead()) {
            // A node that is already dead at setup gets smoke straight away, the same as one that
            // dies later.
            emiter_OvermapNodeSmoke = new Emiter_OvermapNodeSmoke(transform);
        }

        Event_Speaker.Add_Listener(Event_Callback, "OvermapHandler_Node");
    }

    private void Event_Callback(Event_Trigger trigger, object obj) {
        switch (trigger) {
        // The event's obj is not checked, so every node handler refreshes its own labels on any
        // node upgrade.
        case Event_Trigger.Overmap_NodeUpgraded: {
            transform.Find("UpgradeLevel").GetComponent<SpriteRenderer>().sprite = SpriteHolder.GetOvermapNodeUpgradeLevelSprite(overmapNode.upgradeLevel);

            transform.Find("DefenseLevel").GetComponent<TextMesh>().text = "" + (overmapNode.difficulty + 1);
        }
        break;
        
        case Event_Trigger.Overmap_NodeDead: {
            // For this event, obj must be an OvermapNode or null, or the cast throws. Only the
            // handler of that exact node, which must still be dead, reacts.
            if (overmapNode == (OvermapNode)obj && overmapNode.IsDead()) {
                // Only outposts and villages have destroyed sprites. Other types keep their
                // current sprite.
                switch (overmapNode.type) {
                case OvermapNode.Type.Outpost: {
                    transform.Find("Sprite").GetComponent<SpriteRenderer>().sprite = Resource_Loader.LoadSprite("Overmap/OvermapOutpostDestroyed");
                }
                break;
        
                case OvermapNode.Type.Village: {
                    transform.Find("Sprite").GetComponent<SpriteRenderer>().sprite = Resource_Loader.LoadSprite("Overmap/OvermapVillageDestroyed");
                }
                break;
                }
        
                transform.Find("UpgradeLevel").GetComponent<SpriteRenderer>().sprite = SpriteHolder.GetOvermapNodeUpgradeLevelSprite(overmapNode.upgradeLevel);
        
                transform.Find("DefenseLevel").GetComponent<TextMesh>().text = "" + (overmapNode.difficulty + 1);
        
                transform.Find("RepairBar").gameObject.SetActive(overmapNode.IsDead());
        
                
                if (overmapNode.IsDead()) {
                    // The null check keeps repeated death events from stacking smoke emitters.
                    if (emiter_OvermapNodeSmoke == null) {
                        emiter_OvermapNodeSmoke = new Emiter_OvermapNodeSmoke(transform);
                    }
                }
            }
        }
        break;
        
        case Event_Trigger.Overmap_NodeRepaired: {
            if (overmapNode == (OvermapNode)obj && !overmapNode.IsDead()) {
                switch (overmapNode.type) {
                case OvermapNode.Type.Outpost: {
                    transform.Find("Sprite").GetComponent<SpriteRenderer>().sprite = Resource_Loader.LoadSprite("Overmap/OvermapOutpost");
                }
                break;
        
                case OvermapNode.Type.Village: {
                    transform.Find("Sprite").GetComponent<SpriteRenderer>().sprite = Resource_Loader.LoadSprite("Overmap/OvermapVillage");
                }
                break;
                }
        
                transform.Find("UpgradeLevel").GetComponent<SpriteRenderer>().sprite = SpriteHolder.GetOvermapNodeUpgradeLevelSprite(overmapNode.upgradeLevel);
        
                transform.Find("DefenseLevel").GetComponent<TextMesh>().text = "" + (overmapNode.difficulty + 1);
        
                transform.Find("RepairBar").gameObject.SetActive(overmapNode.IsDead());
                
                if (!overmapNode.IsDead()) {
                    if (emiter_OvermapNodeSmoke != null) {
                        // The field is cleared after destroying the emitter so that a later death
                        // can create a fresh one.
                        emiter_OvermapNodeSmoke.DestroySelf();
                        emiter_OvermapNodeSmoke = null;
                    }
                }
            }
        }
        break;
        
        // Not filtered by obj, so every node redraws. SetupSpriteVisual re-picks the sprite from
        // type and dead state, and the colour is re-read because the owning side may have changed.
        case Event_Trigger.Castle_TakenOver: {
            SetupSpriteVisual();
            transform.Find("CircleSprite").GetComponent<SpriteRenderer>().color = overmapNode.IsEnemy() ? Overmap.colorEnemy : Overmap.colorFriendly;
            transform.Find("UpgradeLevel").GetComponent<SpriteRenderer>().sprite = SpriteHolder.GetOvermapNodeUpgradeLevelSprite(overmapNode.upgradeLevel);
            transform.Find("DefenseLevel").GetComponent<TextMesh>().text = "" + (overmapNode.difficulty + 1);
            transform.Find("RepairBar").gameObject.SetActive(overmapNode.IsDead());

            if (!overmapNode.IsDead()) {
                if (emiter_OvermapNodeSmoke != null) {
                    emiter_OvermapNodeSmoke.DestroySelf();
                    emiter_OvermapNodeSmoke = null;
                }
            }
        }
        break;
        }
    }

    /// <summary>
    /// Unity calls this every frame, apart from the owner's calls to MyUpdate.
    /// </summary>
    void Update() {
        if(TESTING) {
            overmapNode.TESTING = TESTING;
        }

        if (overmapNode.IsDead()) {
            // The bar's x scale follows the normalized repair timer while the node is dead.
            repairBarInTransScale.x = overmapNode.GetRepairTimerNormalized();
            repairBarInTrans.localScale = repairBarInTransScale;
        }
        
        if (emiter_OvermapNodeSmoke != null) {
            emiter_OvermapNodeSmoke.Update();
        }
    }

    private void SetupSpriteVisual() {
        switch (overmapNode.type) {
        case OvermapNode.Type.Castle: {
            transform.Find("Sprite").GetComponent<SpriteRenderer>().sprite = Resource_Loader.LoadSprite("Overmap/OvermapCastle");
        }
        break;

        case OvermapNode.Type.Outpost: {
            transform.Find("Sprite").GetComponent<SpriteRenderer>().sprite = Resource_Loader.LoadSprite("Overmap/OvermapOutpost");

            if (overmapNode.IsDead()) {
                transform.Find("Sprite").GetComponent<SpriteRenderer>().sprite = Resource_Loader.LoadSprite("Overmap/OvermapOutpostDestroyed");
            }

            // Outposts and hideouts show no gold. MyUpdate skips them, so this blank stays.
            goldAmountTextMesh.text = "";
        }
        break;

        case OvermapNode.Type.Village: {
            transform.Find("Sprite").GetComponent<SpriteRenderer>().sprite = Resource_Loader.LoadSprite("Overmap/OvermapVillage");

            if(overmapNode.IsDead()) {
                transform.Find("Sprite").GetComponent<SpriteRenderer>().sprite = Resource_Loader.LoadSprite("Overmap/OvermapVillageDestroyed");
            }
        }
        break;

        case OvermapNode.Type.Hideout: {
            transform.Find("Sprite").GetComponent<SpriteRenderer>().sprite = Resource_Loader.LoadSprite("Overmap/OvermapHideout");

            goldAmountTextMesh.text = "";
        }
        break;
        }
    }

    public void MyUpdate() {
        int soldierAmount = overmapNode.GetArmy().soldierAmount;
        if (lastSoldierAmount != soldierAmount) {
            lastSoldierAmount = soldierAmount;
            armySizeTextMesh.text = lastSoldierAmount.ToString();
        }

        // Gold is tracked only for castles and villages, matching the labels blanked in
        // SetupSpriteVisual.
        if (overmapNode.type != OvermapNode.Type.Outpost && overmapNode.type != OvermapNode.Type.Hideout) {
            int goldAmount = overmapNode.GetGoldAmount();
            if (lastGoldAmount != goldAmount) {
                lastGoldAmount = goldAmount;
                goldAmountTextMesh.text = lastGoldAmount.ToString();
            }
        }
    }

    public Vector3 GetPosition() {
        return overmapNode.GetPosition();
    }

    public Army GetArmy() {
        return overmapNode.GetArmy();
    }

    public static OvermapHandler_Node Spawn(OvermapNode overmapNode) {
        Transform t = UnityEngine.Object.Instantiate(Resource_Loader.Load("Overmap/pfOvermapHandler_Node")).transform;
        t.parent = OvermapHandler.instance.transform;

        OvermapHandler_Node ret = t.GetComponent<OvermapHandler_Node>();
        ret.Setup(overmapNode);

        return ret;
    }
}
