using System.Collections.Generic;
using UnityEngine;

/*
 * The knight's animations, handed to the Hero_Action it plays
**/
public class UnitAnimation_Hero {

}
