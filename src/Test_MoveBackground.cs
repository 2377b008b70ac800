/*
 * Slows time to one tenth and scrolls this object left, jumping back past -200.
 */
using UnityEngine;

public class Test_MoveBackground : MonoBehaviour {

	void Start() {
        Time.timeScale = 0.1f;
	}

	void Update() {
        transform.position += new Vector3(-1, 0) * 60f * Time.deltaTime;
		if (transform.position.x <= -200f) {
            transform.position = new Vector3(100, -151);
		}
	}

}
