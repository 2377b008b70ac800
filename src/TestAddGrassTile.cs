/*
 * Holds a grass tile sprite; its Awake does nothing.
 */
using UnityEngine;
using CodeMonkey.Utils;

public class TestAddGrassTile : MonoBehaviour {
	
    public Sprite grassTile;
	
    private void Awake() {
    }
}
