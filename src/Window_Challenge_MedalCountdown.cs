/*
 * Shows a small countdown panel next to either a medal icon or a personal-best label, and can
 * flash a newly earned medal before hiding itself. Each panel registers under its GameObject name
 * in a static dictionary in Awake, and the static Show and FlashMedal calls find the panel by that
 * name; a key with no registered panel throws. A flash schedules a delayed hide under a timer name
 * built from the same GameObject name. Both Show overloads cancel that timer, so a pending hide
 * cannot close a panel that has just been shown again.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Window_Challenge_MedalCountdown : MonoBehaviour {

	private static Dictionary<string, Window_Challenge_MedalCountdown> instanceDic = new Dictionary<string, Window_Challenge_MedalCountdown>();

	private void Awake() {
		// The dictionary is static, so entries outlive this object, and a second panel with the
		// same name replaces the first.
		instanceDic[transform.name] = this;
		// Zeroing the position and size offsets puts the panel on its anchors, whatever its
		// placement in the editor.
		transform.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
		transform.GetComponent<RectTransform>().sizeDelta = Vector2.zero;

		Hide_Instance();
	}

	public void Show_Instance(string countdownText, Sprite medalSprite) {
		gameObject.SetActive(true);
		// Cancels the hide that FlashMedal_Instance registered under this same name, so an earlier
		// flash cannot hide the panel being shown now.
		FunctionTimer.StopAllTimer(transform.name + "_FlashMedal");
		transform.Find("Medal").Find("MedalWhite").gameObject.SetActive(false);
		transform.Find("Medal").Find("Medal").GetComponent<Image>().sprite = medalSprite;
		transform.Find("Medal").gameObject.SetActive(true);
		transform.Find("PersonalBest").gameObject.SetActive(false);
		transform.Find("Countdown").GetComponent<Text>().text = countdownText;
	}

	public void Show_Instance(string countdownText) {
		gameObject.SetActive(true);
		FunctionTimer.StopAllTimer(transform.name + "_FlashMedal");
		transform.Find("Medal").gameObject.SetActive(false);
		transform.Find("PersonalBest").gameObject.SetActive(true);
		transform.Find("Countdown").GetComponent<Text>().text = countdownText;
	}

	public void FlashMedal_Instance(Sprite medalSprite) {
		transform.Find("Medal").Find("MedalWhite").gameObject.SetActive(true);
		transform.Find("Medal").Find("Medal").GetComponent<Image>().sprite = medalSprite;
		transform.Find("Countdown").GetComponent<Text>().text = "";

		MyUtils.LeanTweenBubble(transform.Find("Medal").gameObject,
			new Vector3(2f, 4.5f), .07f,
			new Vector3(3.4f, 2.2f), .07f,
			new Vector3(1, 1), .15f
		);
		// Hides the panel after 2f, under the timer name that both Show overloads cancel.
		FunctionTimer.NewFunc(this.Hide_Instance, 2f, transform.name + "_FlashMedal");
	}
	public static void FlashMedal(string dictionaryKey, Sprite medalSprite) {
		instanceDic[dictionaryKey].FlashMedal_Instance(medalSprite);
	}

	public static Window_Challenge_MedalCountdown GetInstance(string dictionaryKey) {
		return instanceDic[dictionaryKey];
	}

	public void Hide_Instance() {
		gameObject.SetActive(false);
	}

	public static void Show(string dictionaryKey, string countdownText, Sprite medalSprite) {
		instanceDic[dictionaryKey].Show_Instance(countdownText, medalSprite);
	}

	public static void Show(string dictionaryKey, string countdownText) { 
		instanceDic[dictionaryKey].Show_Instance(countdownText);
	}
}
