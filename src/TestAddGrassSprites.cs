/*
 * Scatters random grass sprites over a 1200 by 2000 area during Awake, with jittered spacing and a
 * fixed sorting offset.
 */
using System.Collections.Generic;
using UnityEngine;
using CodeMonkey.Utils;

public class TestAddGrassSprites : MonoBehaviour {

	public List<Sprite> grassSprites = new List<Sprite>();
	public float distanceModifier = 1f;
	public int offset = -9000;

	private void Awake() {
		float startX = -600f;
		float startY = -400f;
		float shiftX = 0;
		float shiftY = 0;
		int width = 1200;
		int height = 2000;
		while (shiftY < height) {
            Sprite sprite = GetRandomSprite();
			GameObject spriteObj = new GameObject();
			spriteObj.AddComponent<SpriteRenderer>().sprite = sprite;
			spriteObj.AddComponent<PositionSpriteSorter>().SetOffset(offset);
			spriteObj.GetComponent<PositionSpriteSorter>().runOnlyOnce = true;
			// Each sprite is nudged up to 5 units either way on both axes, scaled by
			// distanceModifier.
			spriteObj.transform.position = new Vector3(startX + shiftX + UnityEngine.Random.Range(-5f, 5f) * distanceModifier, startY + shiftY + UnityEngine.Random.Range(-5f, 5f) * distanceModifier);
			// Steps of 8 to 20 units (times distanceModifier) mean a 1200-wide row holds about 60
			// to 150 sprites when the modifier is 1.
			shiftX += UnityEngine.Random.Range(8f, 20f) * distanceModifier;
			if (shiftX >= width) {
				shiftX = 0;
                // Rows also advance by a random 8 to 20 units, so row spacing varies.
                shiftY += UnityEngine.Random.Range(8f, 20f) * distanceModifier;
			}
		}
	}

	private Sprite GetRandomSprite() {
        Sprite i = null;
        // Keeps drawing until it lands on a non-null entry in the list.
        while (i == null) {
            i = grassSprites[UnityEngine.Random.Range(0, grassSprites.Count)];
        }

        return i;
	}

}
