using System.Collections.Generic;
using UnityEngine;

// Smoke puffs over a destroyed overmap node; ticked by its OvermapHandler_Node.
public class Emiter_OvermapNodeSmoke {

    private Transform parent;

    public Emiter_OvermapNodeSmoke(Transform parent) {
        this.parent = parent;
    }

    public void Update() {
        throw new System.NotImplementedException();
    }

    public void DestroySelf() {
        throw new System.NotImplementedException();
    }
}
