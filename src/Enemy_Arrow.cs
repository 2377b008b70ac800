using System.Collections.Generic;
using UnityEngine;

/*
 * Enemy archer: keeps its distance and fires Object_Arrow
**/
public class Enemy_Arrow : Enemy {

    public BehaviourParameters behaviourParameters;
    public Object_Arrow.BehaviourParameters objectArrowBehaviourParameters;

}
