/*
 * Wraps an object array in a struct, filled from params arguments.
 */
using UnityEngine;

public static class Structs {
    public struct ObjectArr {
        public object[] obj;

        public ObjectArr(params object[] obj) {
            this.obj = obj;
        }
    }
}
