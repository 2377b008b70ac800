using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A knight of the Bleeding challenge that belongs to one camp or the wilderness.
/// </summary>
public class BehaviourHero_Challenge_Bleeding : BehaviourHero {

    private GameHandlerLogic_Challenge_Bleeding.LocationInfo locationInfo;

    public BehaviourHero_Challenge_Bleeding(GameHandlerLogic_Challenge_Bleeding.LocationInfo locationInfo) {
        this.locationInfo = locationInfo;
    }
}
