using UnityEngine;

// A moving overmap unit (roamer, hero, convoy) that a temporary battle node can be built around.
public interface IOvermapUnit {

    Vector3 GetPosition();
    Army GetArmy();
    void NodeRaided();
}
