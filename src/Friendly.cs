using System.Collections.Generic;
using UnityEngine;

/*
 * Unit on the player's side
**/
public class Friendly : Unit {

}
