using System.Collections.Generic;
using UnityEngine;

/*
 * Flying dead body of a killed unit, on a pooled object (GameHandler.SpawnUnit_DeadBody)
 * GameHandler adds a fresh one on every reuse of the object
**/
public class Enemy_DeadBody : MonoBehaviour {

    // Flies off in a random direction instead of away from fromPos (set during Combo_SuperSlash)
    public bool useRandomDir;

    public void Setup(int level, Material spriteSheetMaterial, Vector3 fromPos) {
        throw new System.NotImplementedException();
    }
}
