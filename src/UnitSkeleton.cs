using System.Collections.Generic;
using UnityEngine;

// Animates a body mesh from its sprite sheet (overmap markers, hero rows in the battle windows).
public class UnitSkeleton : MonoBehaviour {

    // Shared setup for every UnitSkeleton; called before a body is set up.
    public static void Init_Static() {
        throw new System.NotImplementedException();
    }

    public void Init(Sprite_Tiles spriteTiles, float animationSpeed) {
        throw new System.NotImplementedException();
    }
}
