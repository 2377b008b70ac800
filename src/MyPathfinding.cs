using System.Collections.Generic;
using UnityEngine;

// Overmap path grid of width x height cells, read from a region colour-area texture.
public class MyPathfinding {

    public MyPathfinding(int width, int height, Texture2D texRegionColorAreas) {
        throw new System.NotImplementedException();
    }
}
