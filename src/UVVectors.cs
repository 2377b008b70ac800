/*
 * Serializable group of four Vector2 values, all set by one constructor.
 */
using System;
using UnityEngine;

[Serializable]
public class UVVectors {
    public Vector2 Vector_1, Vector_2, Vector_3, Vector_4;

    public UVVectors(Vector2 v1, Vector2 v2, Vector2 v3, Vector2 v4) {
        this.Vector_1 = v1;
        this.Vector_2 = v2;
        this.Vector_3 = v3;
        this.Vector_4 = v4;
    }
}
