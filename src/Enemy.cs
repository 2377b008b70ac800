using System.Collections.Generic;
using UnityEngine;

/*
 * Unit on the enemy side
**/
public class Enemy : Unit {

    public void SetHealthButtonsAsAny(bool asAny) {
        throw new System.NotImplementedException();
    }

    public void SetHealthButtonsToNMaximum(int maximum) {
        throw new System.NotImplementedException();
    }
}
