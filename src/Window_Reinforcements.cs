/*
 * Lists the roamers and heroes heading to reinforce GameHandler.overmapNode, sorted by arrival
 * time, as rows with a countdown and soldier count, and shows a request-reinforcements prompt.
 * CheckIncomingReinforcements rebuilds everything: it destroys the old rows, scans
 * Overmap.roamerList and Overmap.heroList, instantiates one prefab row per unit and stores
 * row/unit pairs in incomingReinforcementsList. Event_Callback, registered in Awake, refreshes the
 * timers on each Time_Tick and triggers a rebuild on events tied to tracked units or the node. The
 * list is null until Start runs the first rebuild, and the tick and event handlers iterate it.
 * Update polls the prompt once a second.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using myNameSpace;

public class Window_Reinforcements : MonoBehaviour {
    /// <summary>
    /// Set in Awake; the static FlashRequestReinforcements reaches the window's children through
    /// it.
    /// </summary>
    public static Window_Reinforcements instance;

    /// <summary>
    /// Pairs a row with the unit it shows, so ticks can update that row and events can be matched
    /// to a tracked unit.
    /// </summary>
    private struct IncomingReinforcements {
        public Transform transform;
        public IGoingToReinforce reinforcements;
    }

    /// <summary>
    /// One of these four prefabs is chosen per row, by roamer versus hero and by IsEnemy.
    /// </summary>
    public Transform pfWindow_Reinforcements_HeroFriendly;
    public Transform pfWindow_Reinforcements_HeroEnemy;
    public Transform pfWindow_Reinforcements_RoamerFriendly;
    public Transform pfWindow_Reinforcements_RoamerEnemy;

    /// <summary>
    /// Parent of the rows, emptied on every rebuild.
    /// </summary>
    private Transform container;

    /// <summary>
    /// Replaced by a new list on each rebuild, in arrival order, so an entry's index is also its
    /// vertical slot.
    /// </summary>
    private List<IncomingReinforcements> incomingReinforcementsList;
    
    /// <summary>
    /// Starts at 1, so the first prompt check happens one second after the window starts updating.
    /// </summary>
    private float requestReinforcementsTestTimer=1f;
    /// <summary>
    /// True during the 20-second cooldown between prompt flashes.
    /// </summary>
    private bool bAlreadyFlashedReinforcements = false;

    private MyUtils.DelVoid refreshLanguage;

    /// <summary>
    /// Unsubscribes from both static events, which would otherwise keep calling into this destroyed
    /// window.
    /// </summary>
    private void OnDestroy() {
        Localization.onChangeLanguage-=refreshLanguage;
        InputHandler.onChangeInput -= OnChangeInput;
    }
    
    private void Awake() {
        instance = this;
        
        // Kept as a delegate so a language change can rerun it; it stays subscribed until the
        // window is destroyed.
        refreshLanguage=delegate () {
            transform.Find("PressToRequestReinforcements").GetComponent<Text>().font=Localization.GetFont();
            transform.Find("PressToRequestReinforcements").GetComponent<Text>().text=Localization.GetString(Localization.Key.Reinforcements).ToUpper();
        };
        refreshLanguage();
        Localization.onChangeLanguage+=refreshLanguage;
        
        container = transform.Find("Container");
        // The prompt stays hidden until Update's first one-second check decides whether to show
        // it.
        transform.Find("PressToRequestReinforcements").gameObject.SetActive(false);
        Event_Speaker.Add_Listener(Event_Callback, "Window_Reinforcements");
    }

    private void OnChangeInput () {
        // Swaps the prompt icon for the Menu_Prev button sprite of the current input scheme.
        transform.Find("PressToRequestReinforcements").Find("PressToRequestReinforcementsIcon").GetComponent<Image>().sprite=InputHandler.GetSprite(InputHandler.ButtonAction.Menu_Prev);
    }

    private void Start() {
        // Subscribed here and removed in OnDestroy; the immediate call sets the icon for the
        // current input.
        InputHandler.onChangeInput += OnChangeInput;
        OnChangeInput();
        CheckIncomingReinforcements();
    }

    private void Update() {
        requestReinforcementsTestTimer-=Time.deltaTime;
        if (requestReinforcementsTestTimer<=0f) {
            //Test a request every 1s
            requestReinforcementsTestTimer=1f;
            // The prompt shows only when the node isn't already requesting player reinforcements,
            // a friendly roamer is in range, and the map results window is hidden.
            transform.Find("PressToRequestReinforcements").gameObject.SetActive(!GameHandler.overmapNode.IsRequestingPlayerReinforcements() && GameHandler.overmapNode.HasFriendlyRoamerReinforcementsInRange() && !Window_MapResults.IsVisible());

            //Flash Button
            if (!bAlreadyFlashedReinforcements && transform.Find ("PressToRequestReinforcements").gameObject.activeSelf) {
                // The flag is set before the timer, so a prompt that stays visible flashes once,
                // then again on the first one-second check after the 20 s timer clears the flag,
                // i.e. about every 20 to 21 s.
                bAlreadyFlashedReinforcements=true;
                FunctionTimer.NewTimer(delegate () {
                    //Flash every 20s to alert player of this possibility
                    bAlreadyFlashedReinforcements=false;
                },20f);
                FlashRequestReinforcements();
            }
        }
    }

    private void Event_Callback(Event_Trigger trigger, System.Object obj) {
        switch (trigger) {
            case Event_Trigger.Time_Tick:
                bool bRefresh=false;
                //Update Timer
                foreach (IncomingReinforcements incomingReinforcements in incomingReinforcementsList) {
                    // A rounded time of -1 is taken as a sign that this unit no longer fits the
                    // list, and a rebuild is requested.
                    int time=Mathf.RoundToInt(incomingReinforcements.reinforcements.GetTimeToArriveAtReinforceNode());
                    if (time==-1) bRefresh=true;
                    incomingReinforcements.transform.Find("Timer").GetComponent<Text>().text=""+time;
                    // Under 10 seconds the background alternates on parity, black at 6 and white
                    // at 7, so the row blinks once per tick.
                    if (time<10) {
                        incomingReinforcements.transform.Find("BackgroundBlack").GetComponent<Image>().color=time%2==0?new Color(0,0,0,0.6f):new Color(1,1,1,0.6f);
                    } else {
                        incomingReinforcements.transform.Find("BackgroundBlack").GetComponent<Image>().color=new Color(0,0,0,0.6f);
                    }
                }
                // The rebuild runs once after the loop, however many rows reported -1.
                if (bRefresh) CheckIncomingReinforcements();
                break;
            case Event_Trigger.CapturePointTaken:
                CheckIncomingReinforcements();
                break;
            case Event_Trigger.OvermapHero_ChangedTarget:
                // The payload is an object array of the hero and two battle targets, in that
                // order.
                object[] prms=(object[])obj;
                Overmap_Hero hero=(Overmap_Hero)prms[0];
                IOvermapBattleable target1=(IOvermapBattleable)prms[1];
                IOvermapBattleable target2=(IOvermapBattleable)prms[2];
                
                foreach (IncomingReinforcements incomingReinforcements in incomingReinforcementsList) {
                    // A tracked hero changing target rebuilds the list, and the break stops after
                    // the first match.
                    if (hero==incomingReinforcements.reinforcements) {
                        CheckIncomingReinforcements();
                        break;
                    }
                }
                // The list is also rebuilt if either target's army is in battle; the else-if
                // limits this check to one rebuild.
                if (target1!=null && Overmap.IsCurrentlyEngagedInBattle(target1.GetArmy())) {
                    CheckIncomingReinforcements();
                } else
                if (target2!=null && Overmap.IsCurrentlyEngagedInBattle(target2.GetArmy())) {
                    CheckIncomingReinforcements();
                }
                break;
            case Event_Trigger.OvermapNodeReinforcementsIncoming:
                OvermapNode overmapNode=(OvermapNode)obj;
                // Only announcements for the node this window tracks cause a rebuild.
                if (overmapNode==GameHandler.overmapNode) CheckIncomingReinforcements();
                break;
            case Event_Trigger.Overmap_RoamerReinforcedNode: {
                Overmap_Roamer roamer=(Overmap_Roamer)obj;

                foreach (IncomingReinforcements incomingReinforcements in incomingReinforcementsList) {
                    // Reference comparison of the roamer with the stored interface value; a
                    // tracked roamer arriving rebuilds the list.
                    if (roamer==incomingReinforcements.reinforcements) {
                        CheckIncomingReinforcements();
                        break;
                    }
                }
                break;
            }
            case Event_Trigger.Overmap_HeroReinforcedNode: {
                Overmap_Hero roamerHero=(Overmap_Hero)obj;

                foreach (IncomingReinforcements incomingReinforcements in incomingReinforcementsList) {
                    if (roamerHero==incomingReinforcements.reinforcements) {
                        CheckIncomingReinforcements();
                        break;
                    }
                }
                break;
            }
        }
    }
    
    /// <summary>
    /// Every row and list entry is rebuilt from scratch rather than patched, so any caller gets a
    /// full, consistent refresh.
    /// </summary>
    private void CheckIncomingReinforcements() {
        // Fresh list, so entries never point at rows destroyed on the next line.
        incomingReinforcementsList=new List<IncomingReinforcements>();

        MyUtils.DestroyChildren(container);

        List<IGoingToReinforce> listTmp=new List<IGoingToReinforce>();
        //Go through all Roamers
        foreach (Overmap_Roamer roamer in Overmap.roamerList) {
            if (roamer.IsGoingToReinforce(GameHandler.overmapNode)) {
                listTmp.Add(roamer);
            }
        }
        
        //Go through all Heroes
        foreach (Overmap_Hero overmapHero in Overmap.heroList) {
            if (overmapHero.IsGoingToReinforce(GameHandler.overmapNode)) {
                listTmp.Add(overmapHero);
            }
        }
        
        //Sort
        int i=0;
        // Swap sort, ascending by arrival time: times 30,10,20 become 10,30,20 when i=0, then
        // 10,20,30 when i=1.
        for (i=0;i<listTmp.Count;i++) {
                for (int j=i+1;j<listTmp.Count;j++) {
                    if (listTmp[j].GetTimeToArriveAtReinforceNode()<listTmp[i].GetTimeToArriveAtReinforceNode()) {
                        IGoingToReinforce tmp=listTmp[i];
                        listTmp[i]=listTmp[j];
                        listTmp[j]=tmp;
                    }
                }
        }
        
        //Create IncomingReinforcements
        for (i=0;i<listTmp.Count;i++) {
            IGoingToReinforce goingToReinforcment=listTmp[i];
            Transform reinforcementTransformTmp;
            // A roamer gets a roamer prefab; every other unit is treated as a hero, and IsEnemy
            // then picks the enemy or friendly variant.
            if (goingToReinforcment is Overmap_Roamer) {
                //A Roamer
                reinforcementTransformTmp=goingToReinforcment.IsEnemy()?pfWindow_Reinforcements_RoamerEnemy:pfWindow_Reinforcements_RoamerFriendly;
            } else {
                //A Hero
                reinforcementTransformTmp=goingToReinforcment.IsEnemy()?pfWindow_Reinforcements_HeroEnemy:pfWindow_Reinforcements_HeroFriendly;
            }
            Transform reinforcementTransform=Instantiate(reinforcementTransformTmp);
            // Passing false keeps the prefab's local layout under the container instead of
            // preserving its world position.
            reinforcementTransform.SetParent(container,false);
            // Rows stack downward 55 units apart: index 0 at y=0, index 2 at y=-110.
            Vector2 reinforcementPosition=new Vector2(0f,(float)(0-(55*i)));
            reinforcementTransform.GetComponent<RectTransform>().anchoredPosition=reinforcementPosition;
            
            //If Hero, update Body
            if (goingToReinforcment is Overmap_Hero) {
                Overmap_Hero overmapHero=(Overmap_Hero)goingToReinforcment;
                
                UnitSkeleton unitSkeleton=reinforcementTransform.Find("Body").GetComponent<UnitSkeleton>();
                // Reading renderer.material gives this row its own material instance, so each hero
                // row can show its own sprite sheet texture.
                reinforcementTransform.Find("Body").GetComponent<MeshRenderer>().material.mainTexture = overmapHero.GetSkeletonSpriteSheetOvermap();
                unitSkeleton.Init(new Sprite_Tiles(),0f);
            }
            
            //Setup timer
            int time=Mathf.RoundToInt(goingToReinforcment.GetTimeToArriveAtReinforceNode());
            // Same text and blink rule as the Time_Tick handler, so a new row matches the others
            // until the next tick.
            reinforcementTransform.Find("Timer").GetComponent<Text>().text=""+time;
            if (time<10) {
                reinforcementTransform.Find("BackgroundBlack").GetComponent<Image>().color=time%2==0?new Color(0,0,0,0.6f):new Color(1,1,1,0.6f);
            } else {
                reinforcementTransform.Find("BackgroundBlack").GetComponent<Image>().color=new Color(0,0,0,0.6f);
            }
            
            //Setup Soldier Amount
            int soldierAmount;
            if (goingToReinforcment is Overmap_Roamer) {
                // The unit is cast to its concrete type to read its army's soldierAmount.
                soldierAmount=((Overmap_Roamer)goingToReinforcment).GetArmy().soldierAmount;
            } else {
                soldierAmount=((Overmap_Hero)goingToReinforcment).GetArmy().soldierAmount;
            }
            reinforcementTransform.Find("SoldierAmount").GetComponent<Text>().text=""+soldierAmount;
            
            //Add to incoming reinforcements
            IncomingReinforcements incomingReinforcements=new IncomingReinforcements();
            incomingReinforcements.transform=reinforcementTransform;
            incomingReinforcements.reinforcements=goingToReinforcment;
            incomingReinforcementsList.Add(incomingReinforcements);
        }
        
        //Notify if there are incoming reinforcements
        if (incomingReinforcementsList.Count>0) {
            // Broadcast only when at least one unit is incoming; nothing is sent when the list
            // becomes empty.
            Event_Speaker.Broadcast(Event_Trigger.HasIncomingReinforcements);
        }
    }
    
    /// <summary>
    /// Sets the overlay to opaque white, then fades its alpha by 2 per second: 1 to 0 in 0.5 s. It
    /// resets to 1 once, so the flash lasts about 1 s before the function returns true to end.
    /// </summary>
    public static void FlashRequestReinforcements() {
        Image image=instance.transform.Find("FlashRequestReinforcements").GetComponent<Image>();
        Color color=new Color(1,1,1,1f);
        image.color=color;
        // Counts finished fades; the closure keeps it, together with color, across frames.
        int state=0;
        FunctionUpdater.NewFunc(delegate () {
            color.a-=Time.deltaTime*2f;
            image.color=color;
            if (color.a<=0f) {
                if (state==0) {
                    color.a=1f;
                    state++;
                } else {
                    return true;
                }
            }
            return false;
        },"FlashRequestReinforcements",true);
    }
}
