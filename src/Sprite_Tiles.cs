using System.Collections.Generic;
using UnityEngine;

// The tile layout of a skeleton sprite sheet, handed to UnitSkeleton.Init.
public class Sprite_Tiles {

}
