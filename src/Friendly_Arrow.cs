using System.Collections.Generic;
using UnityEngine;

/*
 * Friendly archer: keeps its distance and fires Object_Arrow
**/
public class Friendly_Arrow : Friendly {

    public BehaviourParameters behaviourParameters;
    public Object_Arrow.BehaviourParameters objectArrowBehaviourParameters;

}
