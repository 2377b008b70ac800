/*
 * Fills a rectangle with random grass sprites on a staggered grid during Awake, giving each a
 * sorting offset of -20000.
 */
using System.Collections.Generic;
using UnityEngine;
using CodeMonkey.Utils;

public class TestAddGrassIsometricTiles : MonoBehaviour {

	public List<Sprite> grassSprites = new List<Sprite>();
	public float addX = 25f;
	public float addY = 6.5f;
	public float startX = -600;
	public float startY = -400;
	public int width = 1200;
	public int height = 2000;

	private void Awake() {
		float shiftX = 0;
		float shiftY = 0;
		int rowsCount = 0;
		while (shiftY < height) {
			Sprite sprite = GetRandomSprite();
			GameObject spriteObj = new GameObject();
			spriteObj.AddComponent<SpriteRenderer>().sprite = sprite;
			spriteObj.AddComponent<PositionSpriteSorter>().SetOffset(-20000);
			// Odd rows shift right by half a step, so with addX 25 a row-1 tile at shiftX 0 sits
			// at startX + 12.5.
			spriteObj.transform.position = new Vector3((rowsCount % 2 == 0) ? 0 : addX / 2f, 0) + new Vector3(startX + shiftX, startY + shiftY);
			shiftX += addX + UnityEngine.Random.Range(0f, 0f);
            // A full row wraps to the next one addY higher, and the loop stops once shiftY reaches
            // height.
            if (shiftX >= width) {
				shiftX = 0;
				shiftY += addY;
				rowsCount++;
			}
		}
	}

	private Sprite GetRandomSprite() {
		return grassSprites[UnityEngine.Random.Range(0, grassSprites.Count)];
	}

}
