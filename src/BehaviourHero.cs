using System.Collections.Generic;
using UnityEngine;

/*
 * Custom AI for a hero spawned by the challenges
 * The plain one is used as is; the challenges derive their own
**/
public class BehaviourHero {

}
