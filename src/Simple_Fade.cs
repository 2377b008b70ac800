/*
 * Fades a renderer's white material alpha from start to end at alphaSpeed per second after a
 * delay, then stops; reset and both fade overloads restart it.
 */
using UnityEngine;

public class Simple_Fade : MonoBehaviour {
	public float delay;
	private float saveDelay;
	public float end;

	private Color color = new Color(1f, 1f, 1f, 1f);

	public float alphaSpeed = -0.5f;

	public float start = 1f;

	public bool active = true;

	private void Awake() {
		saveDelay = delay;
		color = new Color(1f, 1f, 1f, start);
		GetComponent<Renderer>().material.color = color;
	}

	private void Update() {
		if (!active) {
			return;
		}
		if (delay > 0f) {
			delay -= Time.deltaTime;
			return;
		}
		color.a += alphaSpeed * Time.deltaTime;
		GetComponent<Renderer>().material.color = color;
		// The end test follows the sign of alphaSpeed and clamps the alpha to end, so with
		// alphaSpeed 0 the component stays active at a fixed alpha. For example, going from 1 to 0
		// at -0.5 takes 2 s.
		if ((alphaSpeed < 0 && color.a <= end) || (alphaSpeed > 0f && color.a >= end)) {
			color.a = end;
			GetComponent<Renderer>().material.color = color;
			active = false;
		}
	}

	public void reset() {
		color = new Color(1f, 1f, 1f, start);
		GetComponent<Renderer>().material.color = color;
		delay = saveDelay;
		active = true;
	}

	public void fade(float _start, float _end, float _alphaSpeed) {
		// A call that repeats the current settings is ignored, so calling this every frame does
		// not restart the fade.
		if (start == _start && end == _end && alphaSpeed == _alphaSpeed) {
			return;
		}
		start = _start;
		end = _end;
		alphaSpeed = _alphaSpeed;
		reset();
	}

	public void fade(float _end, float _alphaSpeed) {
		// The fade starts from the current alpha, so an unfinished fade carries on from where it
		// is.
		start = color.a;
		end = _end;
		alphaSpeed = _alphaSpeed;
		reset();
	}
}
