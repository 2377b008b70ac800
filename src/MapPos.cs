using System.Collections.Generic;
using UnityEngine;

// A position on a movement path (LastMoveTo, path lists).
public class MapPos {

}
