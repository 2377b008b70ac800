using System.Collections.Generic;
using UnityEngine;

/*
 * Moves a unit along its path
**/
public class UnitMovement {

    // Called when a movement order ends (LastMoveTo keeps it with the order)
    public delegate void PathCallback();
}
